// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.HttpRemote;

/// <summary>
/// HTTP 声明式接口注册拓展
/// </summary>
public static class HttpRemoteServiceCollectionExtensions
{
    /// <summary>
    /// 注册 HTTP 声明式接口，由代理按其特性发出请求
    /// </summary>
    /// <param name="services">服务集合</param>
    /// <param name="baseAddress">基地址，为空时取接口的 <see cref="BaseAddressAttribute"/></param>
    public static IServiceCollection AddHttpDeclarative<T>(this IServiceCollection services, string? baseAddress = null)
        where T : class, IHttpDeclarative
    {
        services.AddHttpClient();
        services.AddTransient(provider =>
        {
            var proxy = DispatchProxy.Create<T, HttpDeclarativeProxy>();
            var httpProxy = (HttpDeclarativeProxy)(object)proxy;
            httpProxy.HttpClientFactory = provider.GetRequiredService<IHttpClientFactory>();
            httpProxy.BaseAddress = string.IsNullOrWhiteSpace(baseAddress)
                ? typeof(T).GetCustomAttribute<BaseAddressAttribute>()?.BaseAddress ?? ""
                : baseAddress;
            return proxy;
        });
        return services;
    }
}
