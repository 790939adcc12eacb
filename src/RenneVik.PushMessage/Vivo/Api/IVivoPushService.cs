using Furion.HttpRemote;
using System.Net.Http;

namespace RenneVik.PushMessage.Vivo.Api;

/// <summary>
/// vivo推送服务HTTP声明式接口
/// 
/// 官方文档: https://dev.vivo.com.cn/documentCenter/doc/156
/// </summary>
[BaseAddress("https://api-push.vivo.com.cn")]
public interface IVivoPushService : IHttpDeclarative
{
    /// <summary>
    /// 发送推送消息(Post)
    /// </summary>
    [Post("/message/send")]
    Task<HttpResponseMessage> SendNotificationAsync(
        [Header("authToken")] string authToken,
        [Body] object message,
        CancellationToken cancellationToken = default
    );

    ///<summary>
    /// 保存消息批次
    /// </summary>
    [Post("/message/saveListPayload")]
    Task<HttpResponseMessage> SaveListPayloadAsync(
        [Header("authToken")] string authToken,
        [Body] object message,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// 获取推送Token(Post)
    /// </summary>
    [Post("/message/auth")]
    Task<HttpResponseMessage> GetTokenAsync(
        [Body] object message,
        CancellationToken cancellationToken = default
    );
}
