// vivo 推送服务器(api-push.vivo.com.cn)的替身：只有 IVivoPushService 调用的三个接口，做真实的校验。
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

/// <summary>
/// vivo 推送服务器替身(鉴权、单推/群推、保存群推消息体)
/// </summary>
public static class VivoPushServerApp
{
    /// <summary>
    /// 创建服务器，配置节 Vivo 给出它认识的应用(AppId、AppKey、AppSecret)与设备(RegIds)
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var app = builder.Build();
        var vivo = app.Configuration.GetSection("Vivo");
        var regIds = vivo.GetSection("RegIds").Get<string[]>() ?? [];
        var tokens = new ConcurrentDictionary<string, bool>();

        bool Authorized(HttpRequest request)
        {
            var header = request.Headers["authToken"].ToString();
            return header.StartsWith("Bearer ") && tokens.ContainsKey(header["Bearer ".Length..]);
        }

        string Accept(string targets, string title)
        {
            var taskId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + Random.Shared.Next(1000, 9999).ToString();
            Console.WriteLine($"vivo推送已接收 taskId={taskId} 目标={targets} 标题={title}");
            return taskId;
        }

        app.MapPost("/message/auth", (JsonElement body) =>
        {
            var sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(
                Text(body, "app_id") + Text(body, "app_key") + Text(body, "timestamp") + vivo["AppSecret"])));
            if (Text(body, "app_id") != vivo["AppId"] || Text(body, "app_key") != vivo["AppKey"] || Text(body, "sign") != sign)
            {
                return Results.Json(new { result = 10200, desc = "应用不存在或签名错误" });
            }
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = true;
            return Results.Json(new { result = 0, desc = "请求成功", authToken = token, expiresIn = 86400 });
        });

        app.MapPost("/message/send", (HttpRequest request, JsonElement body) =>
        {
            if (!Authorized(request))
            {
                return Results.Unauthorized();
            }
            // This stub's /message/send also accepts a regIds array. vivo's single push takes one
            // regId and reaches several devices through saveListPayload followed by pushToList.
            List<string> targets = body.TryGetProperty("regIds", out var ids) && ids.ValueKind == JsonValueKind.Array
                ? ids.EnumerateArray().Select(id => id.ToString()).ToList()
                : [Text(body, "regId")];
            var invalidTokens = targets.Where(id => !regIds.Contains(id)).ToList();
            var known = targets.Except(invalidTokens).ToList();
            if (known.Count == 0)
            {
                return Results.Json(new { result = 10302, desc = "没有有效的regId", invalidTokens });
            }
            var title = "";
            if (body.TryGetProperty("notification", out var notification) && notification.ValueKind == JsonValueKind.Object)
            {
                title = Text(notification, "title");
                if (title == "" || Text(notification, "content") == "")
                {
                    return Results.Json(new { result = 10055, desc = "通知栏消息的标题和内容不能为空" });
                }
            }
            return Results.Json(new { result = 0, desc = "请求成功", taskId = Accept(string.Join(",", known), title), invalidTokens });
        });

        app.MapPost("/message/saveListPayload", (HttpRequest request, JsonElement body) =>
        {
            if (!Authorized(request))
            {
                return Results.Unauthorized();
            }
            var hasNotification = body.TryGetProperty("notification", out var notification) && notification.ValueKind == JsonValueKind.Object;
            if (!hasNotification && !(body.TryGetProperty("passThrough", out var passThrough) && passThrough.ValueKind == JsonValueKind.Object))
            {
                return Results.Json(new { result = 10070, desc = "消息体需要通知栏消息或透传消息" });
            }
            // Here, saving a list payload is logged as delivered to all devices. vivo only stores
            // the body and returns a taskId, and delivery needs a later pushToList call with the
            // regIds.
            return Results.Json(new { result = 0, desc = "请求成功", taskId = Accept("全部", hasNotification ? Text(notification, "title") : "") });
        });

        return app;
    }

    /// <summary>
    /// 取字段的文本，缺失或为 null 时为空串
    /// </summary>
    private static string Text(JsonElement element, string name) =>
        element.TryGetProperty(name, out var value) && value.ValueKind != JsonValueKind.Null ? value.ToString() : "";
}
