namespace RenneVik.PushMessage.Service;

/// <summary>
/// 推送服务接口
/// </summary>
public interface IPushService
{
    /// <summary>
    /// 推送平台
    /// </summary>
    Enums.PushPlatform Platform { get; }

    /// <summary>
    /// 发送推送消息(单设备或多设备)
    /// </summary>
    Task<PushResult> SendAsync(UnifiedPushMessage message, CancellationToken cancellationToken = default);

    /// <summary>
    /// 发送广播推送消息
    /// </summary>
    Task<PushResult> SendBroadcastAsync(UnifiedPushMessage message, CancellationToken cancellationToken = default);

    /// <summary>
    /// 发送主题推送消息
    /// </summary>
    Task<PushResult> SendTopicAsync(UnifiedPushMessage message, CancellationToken cancellationToken = default);
}
