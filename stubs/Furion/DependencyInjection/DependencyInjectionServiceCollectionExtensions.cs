// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.DependencyInjection;

/// <summary>
/// 依赖注入扫描注册拓展
/// </summary>
public static class DependencyInjectionServiceCollectionExtensions
{
    /// <summary>
    /// 扫描程序集中实现 <see cref="IScoped"/> 的类，按其接口(标记接口除外)注册为范围服务
    /// </summary>
    public static IServiceCollection AddScopedDependencies(this IServiceCollection services, Assembly assembly)
    {
        foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(IScoped).IsAssignableFrom(t)))
        {
            foreach (var serviceType in type.GetInterfaces().Where(i => !typeof(IPrivateDependency).IsAssignableFrom(i)))
            {
                services.AddScoped(serviceType, type);
            }
        }
        return services;
    }
}
