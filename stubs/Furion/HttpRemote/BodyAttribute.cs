// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
namespace Furion.HttpRemote;

/// <summary>
/// 参数作为 JSON 请求体
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public class BodyAttribute : Attribute
{
}
