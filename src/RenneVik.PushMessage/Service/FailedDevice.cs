namespace RenneVik.PushMessage.Service;

/// <summary>
/// 推送失败的设备
/// </summary>
public class FailedDevice
{
    /// <summary>
    /// 设备令牌
    /// </summary>
    public string? DeviceToken { get; set; }

    /// <summary>
    /// 错误码
    /// </summary>
    public string? ErrorCode { get; set; }

    /// <summary>
    /// 错误信息
    /// </summary>
    public string? ErrorMessage { get; set; }
}
