// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
namespace Furion.DependencyInjection;

/// <summary>
/// 范围(Scoped)生存期服务标记接口
/// </summary>
public interface IScoped : IPrivateDependency
{
}
