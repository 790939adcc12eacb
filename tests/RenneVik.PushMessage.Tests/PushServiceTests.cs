/*
 * Builds an IPushService the way the example host does, points its declarative HTTP client at the
 * VivoPushServerApp started by VivoPushServerFixture, and checks both the returned PushResult and
 * the requests actually sent. CreateService wires a RecordingHandler into every HttpClient, so
 * _requests captures each path and body in send order. xUnit creates a new class instance for each
 * test, so _requests starts empty every time while one server and its issued tokens serve the
 * whole class.
 */
using System.Text.Json;
using Furion.DependencyInjection;
using Furion.HttpRemote;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.PushMessage.Enums;
using RenneVik.PushMessage.Service;
using RenneVik.PushMessage.Vivo.Api;

namespace RenneVik.PushMessage.Tests;

/// <summary>
/// 经 Furion 替身注册的 IPushService 对 vivo 推送服务器替身的各项工作
/// </summary>
public class PushServiceTests(VivoPushServerFixture fixture) : IClassFixture<VivoPushServerFixture>
{
    /// <summary>
    /// The server's own Vivo section supplies the AppId, AppKey, AppSecret and RegIds it accepts.
    /// Copying these into the client settings is what lets authentication succeed.
    /// </summary>
    private readonly IConfigurationSection _vivo = fixture.Server.Configuration.GetSection("Vivo");
    private readonly List<(string Path, string Body)> _requests = new();

    /// <summary>
    /// The first configured RegIds entry, which the server treats as a known device; this needs the
    /// server configuration to list at least one.
    /// </summary>
    private string KnownRegId => _vivo["RegIds:0"]!;

    /// <summary>
    /// 像示例一样组装服务，记录发往服务器的每个请求
    /// </summary>
    private IPushService CreateService(string key = "Push:VivoPush:Enabled", string? value = "true")
    {
        // A later indexer assignment overwrites an earlier one, so the [key] = value entry
        // replaces one default. For example, CreateService("Push:VivoPush:AppSecret", "") keeps
        // Enabled true but empties the secret, while the default arguments change nothing.
        var settings = new Dictionary<string, string?>
        {
            ["Push:VivoPush:Enabled"] = "true",
            ["Push:VivoPush:AppId"] = _vivo["AppId"],
            ["Push:VivoPush:AppKey"] = _vivo["AppKey"],
            ["Push:VivoPush:AppSecret"] = _vivo["AppSecret"],
            [key] = value
        };
        // Urls.First() is the address the fixture bound when it started, so requests reach this
        // class's server.
        var services = new ServiceCollection()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build())
            .AddLogging()
            .AddScopedDependencies(typeof(IPushService).Assembly)
            .AddHttpDeclarative<IVivoPushService>(fixture.Server.Urls.First());
        // The handler factory applies to every client the factory builds, including the unnamed
        // one the proxy creates, so each outgoing request is logged before it reaches the server.
        services.ConfigureHttpClientDefaults(http => http.AddHttpMessageHandler(() => new RecordingHandler(_requests)));
        return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<IPushService>();
    }

    private static JsonElement Json(string? json) => JsonDocument.Parse(json!).RootElement;

    [Fact]
    public async Task SendAsync_OneDevice_AuthenticatesThenSendsAndReturnsTaskId()
    {
        var result = await CreateService().SendAsync(new UnifiedPushMessage { Title = "标题", Body = "内容", DeviceToken = KnownRegId });

        Assert.True(result.Success);
        Assert.Equal(1, result.SuccessCount);
        // MessageId is expected to come from the server's taskId, which the server builds from the
        // current Unix time in milliseconds followed by a four-digit random number.
        Assert.Equal(Json(result.RawResponse).GetProperty("taskId").GetString(), result.MessageId);
        Assert.False(string.IsNullOrEmpty(result.MessageId));
        Assert.Equal(["/message/auth", "/message/send"], _requests.Select(r => r.Path));
        Assert.Equal(KnownRegId, Json(_requests[1].Body).GetProperty("regId").GetString());
    }

    [Fact]
    public async Task SendAsync_NotificationWithoutExtras_IsSent()
    {
        var result = await CreateService().SendAsync(new UnifiedPushMessage { Title = "标题", Body = "内容", DeviceToken = KnownRegId, Extras = null! });

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Equal("/message/send", _requests.Last().Path);
    }

    [Fact]
    public async Task SendAsync_SeveralDevices_UnknownTokenInFailedDevices()
    {
        // Because at least one target is known, the server answers result 0 and lists
        // unknown-regid in invalidTokens. The service is expected to keep Success true and turn
        // each invalid token into a FailedDevice.
        var result = await CreateService().SendAsync(new UnifiedPushMessage { Title = "标题", Body = "内容", DeviceTokens = [KnownRegId, "unknown-regid"] });

        Assert.True(result.Success);
        var failed = Assert.Single(result.FailedDevices);
        Assert.Equal("unknown-regid", failed.DeviceToken);
        Assert.Equal("INVALID_TOKEN", failed.ErrorCode);
    }

    [Fact]
    public async Task SendBroadcastAsync_SavesPayloadAndReturnsTaskId()
    {
        var result = await CreateService().SendBroadcastAsync(new UnifiedPushMessage { Title = "标题", Body = "内容" });

        Assert.True(result.Success);
        Assert.False(string.IsNullOrEmpty(result.MessageId));
        Assert.Equal("/message/saveListPayload", _requests.Last().Path);
    }

    [Fact]
    public async Task SendTopicAsync_IsUnsupported()
    {
        var result = await CreateService().SendTopicAsync(new UnifiedPushMessage { Topic = "news" });

        Assert.False(result.Success);
        Assert.Equal("UNSUPPORTED_PLATFORM", result.ErrorCode);
        Assert.Equal(PushPlatform.Vivo, result.Platform);
    }

    [Fact]
    public async Task Disabled_SendsNothing()
    {
        var service = CreateService("Push:VivoPush:Enabled", "false");
        var message = new UnifiedPushMessage { Title = "标题", Body = "内容", DeviceToken = KnownRegId };

        Assert.Equal("SERVICE_DISABLED", (await service.SendAsync(message)).ErrorCode);
        Assert.Equal("SERVICE_DISABLED", (await service.SendBroadcastAsync(message)).ErrorCode);
        Assert.Empty(_requests);
    }

    [Theory]
    [InlineData("", 0)]
    [InlineData("wrong-secret", 1)]
    public async Task BadAppSecret_AuthFailed(string appSecret, int requestCount)
    {
        // An empty secret is expected to fail before any request is sent. A wrong secret fails at
        // /message/auth: the server's MD5 of app_id, app_key, timestamp and its own secret differs
        // from the sign, so the server returns result 10200.
        var result = await CreateService("Push:VivoPush:AppSecret", appSecret)
            .SendAsync(new UnifiedPushMessage { Title = "标题", Body = "内容", DeviceToken = KnownRegId });

        Assert.False(result.Success);
        Assert.Equal("AUTH_FAILED", result.ErrorCode);
        Assert.Equal(requestCount, _requests.Count);
    }

    [Fact]
    public async Task SendAsync_ServerRefuses_ErrorFromResultAndDesc()
    {
        // With only an unknown regId the server finds no known target and answers result 10302.
        // That number and its desc must be copied into ErrorCode and ErrorMessage.
        var result = await CreateService().SendAsync(new UnifiedPushMessage { Title = "标题", Body = "内容", DeviceToken = "unknown-regid" });

        var response = Json(result.RawResponse);
        Assert.False(result.Success);
        Assert.NotEqual("0", result.ErrorCode);
        Assert.Equal(response.GetProperty("result").GetInt32().ToString(), result.ErrorCode);
        Assert.Equal(response.GetProperty("desc").GetString(), result.ErrorMessage);
    }

    [Theory]
    [InlineData(PushMessageType.Data, false)]
    [InlineData(PushMessageType.Hybrid, true)]
    public async Task MessageType_ShapesBody(PushMessageType messageType, bool hasNotification)
    {
        // Data should produce only passThrough, so the server skips its check of the notification
        // title and content; Hybrid must carry both objects.
        var result = await CreateService().SendAsync(new UnifiedPushMessage { MessageType = messageType, Title = "标题", Body = "内容", DeviceToken = KnownRegId });

        var body = Json(_requests.Last().Body);
        Assert.True(result.Success);
        Assert.True(body.TryGetProperty("passThrough", out _));
        Assert.Equal(hasNotification, body.TryGetProperty("notification", out _));
    }

    /// <summary>
    /// 记录请求路径与请求体
    /// </summary>
    private class RecordingHandler(List<(string Path, string Body)> requests) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // StringContent is buffered, so reading it here leaves the body intact for the real
            // send. A request with no Content would throw on the null-forgiving access.
            requests.Add((request.RequestUri!.AbsolutePath, await request.Content!.ReadAsStringAsync(cancellationToken)));
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
