/*
 * Registers the push services through the Furion-style extensions, reads a UnifiedPushMessage from
 * the Message configuration section (an empty one if that section is missing), sends it in the
 * mode named by the first argument, and prints the PushResult as indented JSON. The exit code is 0
 * when the push succeeds, 1 when it fails, and 2 when the first argument is missing or is not
 * send, broadcast or topic.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Furion.DependencyInjection;
using Furion.HttpRemote;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using RenneVik.PushMessage.Service;
using RenneVik.PushMessage.Vivo.Api;

// 宿主的部分：配置(appsettings.json 与命令行)、Furion 式的服务注册
var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Services.AddScopedDependencies(typeof(IPushService).Assembly);
// An empty or missing Push:VivoPush:BaseAddress makes AddHttpDeclarative fall back to the
// BaseAddress attribute on IVivoPushService.
builder.Services.AddHttpDeclarative<IVivoPushService>(builder.Configuration["Push:VivoPush:BaseAddress"]);
using var host = builder.Build();

// 用法: send | broadcast | topic，消息取自配置节 Message
using var scope = host.Services.CreateScope();
var pushService = scope.ServiceProvider.GetRequiredService<IPushService>();
var message = builder.Configuration.GetSection("Message").Get<UnifiedPushMessage>() ?? new UnifiedPushMessage();
var result = args.FirstOrDefault() switch
{
    "send" => await pushService.SendAsync(message),
    "broadcast" => await pushService.SendBroadcastAsync(message),
    "topic" => await pushService.SendTopicAsync(message),
    _ => null
};
if (result == null)
{
    Console.Error.WriteLine("用法: dotnet run --project examples/VivoPushExample -- send|broadcast|topic --Message:Title=... --Message:Body=... --Message:DeviceToken=...");
    return 2;
}
Console.WriteLine(JsonSerializer.Serialize(result, new JsonSerializerOptions
{
    WriteIndented = true,
    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    Converters = { new JsonStringEnumConverter() }
}));
return result.Success ? 0 : 1;
