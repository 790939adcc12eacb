// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
namespace Furion.HttpRemote;

/// <summary>
/// POST 请求及其地址
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class PostAttribute(string requestUri) : Attribute
{
    /// <summary>
    /// 请求地址
    /// </summary>
    public string RequestUri { get; } = requestUri;
}
