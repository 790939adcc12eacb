using System.Text.Json.Serialization;

namespace RenneVik.PushMessage.Vivo.Response;

/// <summary>
/// vivo Token响应
/// 
/// 官方文档: https://dev.vivo.com.cn/documentCenter/doc/156
/// </summary>
public class VivoTokenResponse
{
    /// <summary>
    /// 认证令牌
    /// </summary>
    [JsonPropertyName("authToken")]
    public string? AuthToken { get; set; }

    /// <summary>
    /// 令牌有效期(单位:s)
    /// </summary>
    [JsonPropertyName("expiresIn")]
    public int ExpiresIn { get; set; }

    /// <summary>
    /// 令牌类型
    /// </summary>
    [JsonPropertyName("tokenType")]
    public string? TokenType { get; set; }

    /// <summary>
    /// 令牌作用域
    /// </summary>
    [JsonPropertyName("scope")]
    public string? Scope { get; set; }

    /// <summary>
    /// 创建时间(UTC时间戳)
    /// </summary>
    [JsonPropertyName("createdTime")]
    public long CreatedTime { get; set; }

    /// <summary>
    /// 刷新令牌
    /// </summary>
    [JsonPropertyName("refreshToken")]
    public string? RefreshToken { get; set; }
}
