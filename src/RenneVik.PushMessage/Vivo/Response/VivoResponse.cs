using System.Text.Json.Serialization;

namespace RenneVik.PushMessage.Vivo.Response;

/// <summary>
/// vivo推送响应
/// 
/// 官方文档: https://dev.vivo.com.cn/documentCenter/doc/156
/// </summary>
public class VivoResponse
{
    /// <summary>
    /// 响应码 (0表示成功)
    /// </summary>
    [JsonPropertyName("result")]
    public int Result { get; set; }

    /// <summary>
    /// 响应描述
    /// </summary>
    [JsonPropertyName("desc")]
    public string? Desc { get; set; }

    /// <summary>
    /// 任务编号
    /// </summary>
    [JsonPropertyName("taskId")]
    public string? TaskId { get; set; }

    /// <summary>
    /// 统计信息
    /// </summary>
    [JsonPropertyName("stats")]
    public VivoPushStats? Stats { get; set; }

    /// <summary>
    /// 请求ID
    /// </summary>
    [JsonPropertyName("requestId")]
    public string? RequestId { get; set; }

    /// <summary>
    /// 无效令牌列表
    /// </summary>
    [JsonPropertyName("invalidTokens")]
    public List<string> InvalidTokens { get; set; } = new();

    /// <summary>
    /// 无效用户ID列表
    /// </summary>
    [JsonPropertyName("invalidUserIds")]
    public List<string> InvalidUserIds { get; set; } = new();

    /// <summary>
    /// 无效别名列表
    /// </summary>
    [JsonPropertyName("invalidAlias")]
    public List<string> InvalidAlias { get; set; } = new();

    /// <summary>
    /// 无效主题列表
    /// </summary>
    [JsonPropertyName("invalidTopic")]
    public List<string> InvalidTopic { get; set; } = new();
}
