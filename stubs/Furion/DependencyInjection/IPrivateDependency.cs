// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
namespace Furion.DependencyInjection;

/// <summary>
/// 依赖注入标记接口
/// </summary>
public interface IPrivateDependency
{
}
