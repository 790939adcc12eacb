// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
namespace Furion.HttpRemote;

/// <summary>
/// HTTP 声明式接口的基地址
/// </summary>
[AttributeUsage(AttributeTargets.Interface)]
public class BaseAddressAttribute(string baseAddress) : Attribute
{
    /// <summary>
    /// 基地址
    /// </summary>
    public string BaseAddress { get; } = baseAddress;
}
