namespace RenneVik.PushMessage.Config;

/// <summary>
/// vivo推送配置(配置节 Push:VivoPush)
/// </summary>
public class VivoPushConfig
{
    /// <summary>
    /// 是否启用vivo推送
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// 应用ID
    /// </summary>
    public string? AppId { get; set; }

    /// <summary>
    /// 应用Key
    /// </summary>
    public string? AppKey { get; set; }

    /// <summary>
    /// 应用密钥
    /// </summary>
    public string? AppSecret { get; set; }

    /// <summary>
    /// 应用包名
    /// </summary>
    public string? PackageName { get; set; }
}
