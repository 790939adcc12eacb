namespace RenneVik.PushMessage.Enums;

/// <summary>
/// 推送消息类型
/// </summary>
public enum PushMessageType
{
    /// <summary>
    /// 通知栏消息
    /// </summary>
    Notification,

    /// <summary>
    /// 透传(数据)消息
    /// </summary>
    Data,

    /// <summary>
    /// 混合消息(通知栏+透传)
    /// </summary>
    Hybrid
}
