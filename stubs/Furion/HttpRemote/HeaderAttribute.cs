// Furion 框架的替身(stubs/Furion)：此处的 NuGet 源没有 Furion。
namespace Furion.HttpRemote;

/// <summary>
/// 参数作为请求头
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public class HeaderAttribute(string name) : Attribute
{
    /// <summary>
    /// 请求头名称
    /// </summary>
    public string Name { get; } = name;
}
