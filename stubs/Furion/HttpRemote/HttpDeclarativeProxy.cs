// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Furion.HttpRemote;

/// <summary>
/// 按 HTTP 声明式接口的特性发出请求的代理
/// </summary>
public class HttpDeclarativeProxy : DispatchProxy
{
    /// <summary>
    /// HttpClient 工厂
    /// </summary>
    internal IHttpClientFactory HttpClientFactory { get; set; } = null!;

    /// <summary>
    /// 基地址
    /// </summary>
    internal string BaseAddress { get; set; } = "";

    /// <inheritdoc />
    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        var method = targetMethod!;
        // This stub sends every call as POST and requires PostAttribute. Furion's declarative
        // interfaces also support other verbs, such as [Get].
        var post = method.GetCustomAttribute<PostAttribute>()!;
        var request = new HttpRequestMessage(HttpMethod.Post, BaseAddress.TrimEnd('/') + post.RequestUri);
        var cancellationToken = CancellationToken.None;
        var parameters = method.GetParameters();
        for (var i = 0; i < parameters.Length; i++)
        {
            var value = args![i];
            if (value is CancellationToken token)
            {
                cancellationToken = token;
            }
            else if (parameters[i].GetCustomAttribute<HeaderAttribute>() is { } header)
            {
                request.Headers.TryAddWithoutValidation(header.Name, value?.ToString());
            }
            else if (parameters[i].GetCustomAttribute<BodyAttribute>() != null)
            {
                request.Content = new StringContent(JsonSerializer.Serialize(value), Encoding.UTF8, "application/json");
            }
        }
        return HttpClientFactory.CreateClient().SendAsync(request, cancellationToken);
    }
}
