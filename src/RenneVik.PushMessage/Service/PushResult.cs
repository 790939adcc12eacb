namespace RenneVik.PushMessage.Service;

/// <summary>
/// 推送结果
/// </summary>
public class PushResult
{
    /// <summary>
    /// 是否成功
    /// </summary>
    public bool Success { get; set; }

    /// <summary>
    /// 推送平台
    /// </summary>
    public Enums.PushPlatform Platform { get; set; }

    /// <summary>
    /// 消息ID(服务端返回的任务编号)
    /// </summary>
    public string? MessageId { get; set; }

    /// <summary>
    /// 设备令牌
    /// </summary>
    public string? DeviceToken { get; set; }

    /// <summary>
    /// 成功数
    /// </summary>
    public int SuccessCount { get; set; }

    /// <summary>
    /// 失败的设备列表
    /// </summary>
    public List<FailedDevice> FailedDevices { get; set; } = new();

    /// <summary>
    /// 错误码
    /// </summary>
    public string? ErrorCode { get; set; }

    /// <summary>
    /// 错误信息
    /// </summary>
    public string? ErrorMessage { get; set; }

    /// <summary>
    /// 原始响应内容
    /// </summary>
    public string? RawResponse { get; set; }
}
