namespace RenneVik.PushMessage.Service;

/// <summary>
/// 统一推送消息
/// </summary>
public class UnifiedPushMessage
{
    /// <summary>
    /// 消息ID
    /// </summary>
    public string? MessageId { get; set; }

    /// <summary>
    /// 消息类型
    /// </summary>
    public Enums.PushMessageType MessageType { get; set; }

    /// <summary>
    /// 设备令牌(单设备推送)
    /// </summary>
    public string? DeviceToken { get; set; }

    /// <summary>
    /// 设备令牌列表(多设备推送)
    /// </summary>
    public List<string>? DeviceTokens { get; set; }

    /// <summary>
    /// 主题
    /// </summary>
    public string? Topic { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string? Title { get; set; }

    /// <summary>
    /// 内容
    /// </summary>
    public string? Body { get; set; }

    /// <summary>
    /// 通知渠道ID
    /// </summary>
    public string? ChannelId { get; set; }

    /// <summary>
    /// 优先级(1为高)
    /// </summary>
    public int Priority { get; set; }

    /// <summary>
    /// 有效期(单位:s)
    /// </summary>
    public int TimeToLive { get; set; }

    /// <summary>
    /// 是否仅在线推送
    /// </summary>
    public bool OnlyOnline { get; set; }

    /// <summary>
    /// 定时发送时间
    /// </summary>
    public long? ScheduleTime { get; set; }

    /// <summary>
    /// 提示音
    /// </summary>
    public string? Sound { get; set; }

    /// <summary>
    /// 角标数
    /// </summary>
    public int Badge { get; set; }

    /// <summary>
    /// 点击动作(页面地址)
    /// </summary>
    public string? ClickAction { get; set; }

    /// <summary>
    /// 透传的自定义数据
    /// </summary>
    public Dictionary<string, object>? CustomData { get; set; }

    /// <summary>
    /// 扩展参数(group、category、icon、color、vibrate、lights)
    /// </summary>
    public Dictionary<string, object> Extras { get; set; } = new();
}
