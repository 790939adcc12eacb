/*
 * Builds VivoPushServerApp on port 0 and starts it in InitializeAsync; Server.Urls then holds the
 * actual port. The server is shared by one test class and disposed after its tests.
 */
using Microsoft.AspNetCore.Builder;

namespace RenneVik.PushMessage.Tests;

/// <summary>
/// 在测试进程内、回环地址的空闲端口上运行 vivo 推送服务器替身
/// </summary>
public class VivoPushServerFixture : IAsyncLifetime
{
    /// <summary>
    /// 服务器
    /// </summary>
    public WebApplication Server { get; } = VivoPushServerApp.Create(["--urls=http://127.0.0.1:0"]);

    public Task InitializeAsync() => Server.StartAsync();

    public async Task DisposeAsync() => await Server.DisposeAsync();
}
