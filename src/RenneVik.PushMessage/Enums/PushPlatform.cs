namespace RenneVik.PushMessage.Enums;

/// <summary>
/// 推送平台
/// </summary>
public enum PushPlatform
{
    /// <summary>
    /// vivo推送
    /// </summary>
    Vivo
}
