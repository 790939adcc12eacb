// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
namespace Furion.HttpRemote;

/// <summary>
/// HTTP 声明式接口标记
/// </summary>
public interface IHttpDeclarative
{
}
