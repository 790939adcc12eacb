/*
 * Sends vivo push messages through IVivoPushService. A single or broadcast send first checks the
 * Enabled flag from configuration. It then requests a fresh auth token by MD5-signing AppId,
 * AppKey, a millisecond timestamp and AppSecret, turns the UnifiedPushMessage into a dictionary
 * body, and posts it, so each send makes up to two HTTP calls, token first, and nothing is cached
 * between calls. Single sends use the send endpoint and broadcasts the save-list endpoint; both
 * parse the reply into VivoResponse and map it onto a PushResult. Topic sends are refused without
 * any network call.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using RenneVik.PushMessage.Config;
using RenneVik.PushMessage.Service;
using RenneVik.PushMessage.Vivo.Api;
using RenneVik.PushMessage.Vivo.Response;


namespace RenneVik.PushMessage.Vivo.Service
{
    /// <summary>
    /// vivo推送HTTP服务实现类
    /// 
    /// 官方文档: https://dev.vivo.com.cn/documentCenter/doc/156
    /// </summary>
    public class PushService : IPushService, IScoped, IPrivateDependency
    {
        /// <summary>
        /// Read once in the constructor and shared by every send, the token request and the message
        /// builder. AppId, AppKey and AppSecret feed the signature, and AppId and PackageName are
        /// also copied into each message body.
        /// </summary>
        private readonly VivoPushConfig _config;
        private readonly ILogger _logger;
        private readonly IVivoPushService _service;

        /// <summary>
        /// 初始化vivo推送服务
        /// </summary>
        public PushService(IConfiguration configuration,
                           IVivoPushService service,
                           ILogger<PushService> logger)
        {
            // Binds the Push:VivoPush section. If the section is absent, Get returns null and a
            // default VivoPushConfig is used, so whether sends run then depends on that type's
            // default Enabled value.
            _config = configuration.GetSection("Push:VivoPush").Get<VivoPushConfig>() ?? new VivoPushConfig();
            _service = service;
            _logger = logger;
        }

        /// <summary>
        /// 推送平台
        /// </summary>
        public Enums.PushPlatform Platform => Enums.PushPlatform.Vivo;

        /// <summary>
        /// 发送推送消息
        /// </summary>
        public async Task<PushResult> SendAsync(UnifiedPushMessage message, CancellationToken cancellationToken = default)
        {
            // 检查vivo推送是否启用
            if (!_config.Enabled)
            {
                // Returns before any HTTP call, so a disabled service never requests a token.
                return new PushResult
                {
                    Success = false,
                    DeviceToken = message.DeviceToken,
                    ErrorCode = "SERVICE_DISABLED",
                    ErrorMessage = "vivo推送服务未启用",
                    Platform = Enums.PushPlatform.Vivo
                };
            }
            try
            {
                // 获取认证Token
                var authToken = await GetVivoAuthTokenAsync(cancellationToken);
                // GetVivoAuthTokenAsync reports every failure (missing credentials, non-2xx reply,
                // unparsable body, exception) as null rather than throwing, so this single check
                // covers all of them.
                if (string.IsNullOrEmpty(authToken))
                {
                    return new PushResult
                    {
                        Success = false,
                        DeviceToken = message.DeviceToken,
                        ErrorCode = "AUTH_FAILED",
                        ErrorMessage = "vivo推送认证失败",
                        Platform = Enums.PushPlatform.Vivo
                    };
                }
                // 构建vivo推送消息
                var vivoMessage = BuildVivoMessage(message);
                // 发送推送请求
                var response = await _service.SendNotificationAsync($"Bearer {authToken}", vivoMessage, cancellationToken);
                // Platform is set up front; Success, counts and error fields are filled by the
                // branches below, and DeviceToken is copied from the request just before
                // returning.
                var result = new PushResult { Platform = Enums.PushPlatform.Vivo };
                // 处理响应
                result.RawResponse = await response.Content.ReadAsStringAsync(cancellationToken);
                // Only an exact 200 counts as a transport success here; any other code, including
                // other 2xx codes, takes the else branch.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync(cancellationToken);
                    var vivoResponse = JsonSerializer.Deserialize<VivoResponse>(content);
                    // Business success means the body's result field is 0. If the body is the JSON
                    // literal null, vivoResponse is null, null == 0 is false, and the send is
                    // reported as failed. Malformed JSON throws and is caught below as VIVO_ERROR.
                    result.Success = vivoResponse?.Result == 0;
                    result.MessageId = vivoResponse?.TaskId;
                    // 设置成功和失败计数
                    if (result.Success)
                    {
                        // The count stays 1 even when some tokens come back invalid; those tokens
                        // are reported separately in FailedDevices.
                        result.SuccessCount = 1;
                        if (vivoResponse?.InvalidTokens != null && vivoResponse.InvalidTokens.Count > 0)
                        {
                            // The null check above matters because a JSON null for invalidTokens
                            // replaces the empty-list initializer. Each returned token becomes its
                            // own FailedDevice entry with code INVALID_TOKEN.
                            foreach (var invalidToken in vivoResponse.InvalidTokens)
                            {
                                result.FailedDevices.Add(new FailedDevice
                                {
                                    DeviceToken = invalidToken,
                                    ErrorCode = "INVALID_TOKEN",
                                    ErrorMessage = "设备令牌无效"
                                });
                            }
                        }
                    }
                    else
                    {
                        // The numeric vivo result code is carried as a string, for example 10070
                        // becomes "10070".
                        result.ErrorCode = vivoResponse?.Result.ToString();
                        result.ErrorMessage = vivoResponse?.Desc;
                    }
                }
                else
                {
                    result.Success = false;
                    // The enum name of the status becomes the code, for example a 400 reply gives
                    // "BadRequest" and a 204 gives "NoContent".
                    result.ErrorCode = response.StatusCode.ToString();
                    result.ErrorMessage = await response.Content.ReadAsStringAsync(cancellationToken);
                }
                result.DeviceToken = message.DeviceToken;
                return result;
            }
            catch (Exception ex)
            {
                // Exceptions from token retrieval, message building, the HTTP call or JSON parsing
                // all end here and become a VIVO_ERROR result instead of propagating.
                _logger.LogError(ex, "vivo推送失败");
                return new PushResult
                {
                    Success = false,
                    DeviceToken = message.DeviceToken,
                    ErrorCode = "VIVO_ERROR",
                    ErrorMessage = $"vivo推送错误: {ex.Message}",
                    Platform = Enums.PushPlatform.Vivo
                };
            }
        }

        /// <summary>
        /// 发送广播推送消息
        /// 
        /// vivo广播推送说明：
        /// 使用保存消息体API (/message/saveListPayload) 创建推送消息
        /// </summary>
        public async Task<PushResult> SendBroadcastAsync(UnifiedPushMessage message, CancellationToken cancellationToken = default)
        {
            // Broadcast results carry no DeviceToken on any path, because there is no single
            // target device.
            if (!_config.Enabled)
            {
                return new PushResult
                {
                    Success = false,
                    ErrorCode = "SERVICE_DISABLED",
                    ErrorMessage = "vivo推送服务未启用",
                    Platform = Enums.PushPlatform.Vivo
                };
            }
            try
            {
                // 获取认证Token
                var authToken = await GetVivoAuthTokenAsync(cancellationToken);
                if (string.IsNullOrEmpty(authToken))
                {
                    return new PushResult
                    {
                        Success = false,
                        ErrorCode = "AUTH_FAILED",
                        ErrorMessage = "vivo推送认证失败",
                        Platform = Enums.PushPlatform.Vivo
                    };
                }
                // 构建vivo推送消息
                var vivoMessage = BuildVivoMessage(message);
                // 使用saveList API发送广播推送
                var response = await _service.SaveListPayloadAsync($"Bearer {authToken}", vivoMessage, cancellationToken);
                // Unlike SendAsync, this path fills no SuccessCount or FailedDevices. When result
                // is nonzero, it sets no ErrorCode or ErrorMessage, so callers see only Success =
                // false and the raw response.
                var result = new PushResult { Platform = Enums.PushPlatform.Vivo };
                result.RawResponse = await response.Content.ReadAsStringAsync(cancellationToken);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync(cancellationToken);
                    var vivoResponse = JsonSerializer.Deserialize<VivoResponse>(content);
                    result.Success = vivoResponse?.Result == 0;
                    result.MessageId = vivoResponse?.TaskId;
                }
                else
                {
                    result.Success = false;
                    result.ErrorCode = response.StatusCode.ToString();
                    result.ErrorMessage = await response.Content.ReadAsStringAsync(cancellationToken);
                }
                return result;
            }
            catch (Exception ex)
            {
                // The topic is logged for context even though BuildVivoMessage gives it lower
                // precedence than device tokens.
                _logger.LogError(ex, "vivo广播推送失败，主题: {Topic}", message.Topic);
                return new PushResult
                {
                    Success = false,
                    ErrorCode = "VIVO_ERROR",
                    ErrorMessage = $"vivo广播推送错误: {ex.Message}",
                    Platform = Enums.PushPlatform.Vivo
                };
            }
        }

        /// <summary>
        /// 发送主题推送消息（vivo 不支持主题推送）
        /// </summary>
        public Task<PushResult> SendTopicAsync(UnifiedPushMessage message, CancellationToken cancellationToken = default)
        {
            // vivo 不支持主题推送
            return Task.FromResult(new PushResult
            {
                Success = false,
                ErrorCode = "UNSUPPORTED_PLATFORM",
                ErrorMessage = $"不支持的推送平台: {Platform}",
                Platform = Platform
            });
        }

        /// <summary>
        /// 获取vivo认证Token
        /// 
        /// 官方文档: https://dev.vivo.com.cn/documentCenter/doc/156#w1-19541477
        /// 
        /// 认证签名算法：
        /// 1. 按 AppId、AppKey、时间戳、AppSecret 的顺序直接拼接成字符串
        /// 2. 计算MD5摘要并转换为小写十六进制
        /// </summary>
        private async Task<string?> GetVivoAuthTokenAsync(CancellationToken cancellationToken = default)
        {
            // Every exit from this method is either a token string or null; the catch below turns
            // thrown errors into null as well.
            try
            {
                // Credentials are checked in order AppId, AppKey, AppSecret, and only the first
                // missing one is logged before returning null.
                if (string.IsNullOrWhiteSpace(_config.AppId))
                {
                    _logger.LogError("获取vivo认证令牌失败：应用ID未配置");
                    return null;
                }
                if (string.IsNullOrWhiteSpace(_config.AppKey))
                {
                    _logger.LogError("获取vivo认证令牌失败：应用Key未配置");
                    return null;
                }
                if (string.IsNullOrWhiteSpace(_config.AppSecret))
                {
                    _logger.LogError("获取vivo认证令牌失败：应用密钥未配置");
                    return null;
                }
                // 当前时间戳(毫秒)
                var timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                // 按 AppId、AppKey、时间戳、AppSecret 顺序拼接
                var paramString = $"{_config.AppId}{_config.AppKey}{timestamp}{_config.AppSecret}";
                // 使用标准MD5摘要计算，转换为小写十六进制
                var signature = GenerateMd5(paramString).ToLower();
                // The anonymous type's property names become the JSON keys app_id, app_key,
                // timestamp and sign. The same timestamp string is both sent and signed, so the
                // server can rebuild the signature from the body.
                var authRequest = new { app_id = _config.AppId, app_key = _config.AppKey, timestamp, sign = signature };
                // 使用 HTTP 服务获取token
                var response = await _service.GetTokenAsync(authRequest, cancellationToken);
                // Any 2xx status is accepted here, which is looser than the exact-200 check used
                // for sends.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync(cancellationToken);
                    var tokenResponse = JsonSerializer.Deserialize<VivoTokenResponse>(content);
                    // A 2xx reply whose body has no authToken is treated the same as a failed
                    // request.
                    if (tokenResponse == null || string.IsNullOrWhiteSpace(tokenResponse.AuthToken))
                    {
                        _logger.LogError("vivo认证令牌响应解析失败: {Response}", content);
                        return null;
                    }
                    // The expiry is only logged, never stored, which is why every send fetches a
                    // new token.
                    _logger.LogDebug("vivo认证令牌获取成功，有效期: {ExpiresIn}秒, 令牌类型: {TokenType}, 作用域: {Scope}",
                        tokenResponse.ExpiresIn, tokenResponse.TokenType, tokenResponse.Scope);
                    return tokenResponse.AuthToken;
                }
                else
                {
                    _logger.LogError("vivo认证令牌获取失败，状态码: {StatusCode}, 响应: {Response}",
                        response.StatusCode, await response.Content.ReadAsStringAsync(cancellationToken));
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including cancellation, are swallowed here, so SendAsync sees them
                // only as a null token and reports AUTH_FAILED.
                _logger.LogError(ex, "获取vivo认证令牌失败");
                return null;
            }
        }

        /// <summary>
        /// 生成MD5签名
        /// 
        /// 官方文档: https://dev.vivo.com.cn/documentCenter/doc/156#w1-19541477
        /// 
        /// 签名说明：
        /// 1. 将输入字符串按UTF-8编码进行标准MD5摘要
        /// 2. 将摘要结果转换为小写的十六进制编码形式
        /// </summary>
        private string GenerateMd5(string input)
        {
            // The using declaration disposes the MD5 instance when the method returns.
            using var md5 = MD5.Create();
            // 使用UTF-8编码作为编码集（按照vivo官方要求）
            var inputBytes = Encoding.UTF8.GetBytes(input);
            var hashBytes = md5.ComputeHash(inputBytes);
            // BitConverter gives uppercase pairs joined by dashes, for example bytes 0x0A 0x1B
            // give "0A-1B". Removing the dashes and lowercasing yields "0a1b", a 32-character
            // string for the 16-byte digest.
            return BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
        }

        /// <summary>
        /// 构建vivo推送消息
        /// </summary>
        private object BuildVivoMessage(UnifiedPushMessage message)
        {
            try
            {
                // A null message throws ArgumentNullException, which the catch below logs and
                // rethrows to the calling send method.
                if (message == null)
                {
                    throw new ArgumentNullException(nameof(message), "推送消息不能为空");
                }

                // Keys are added only when they apply, so absent options do not appear in the
                // serialized request body at all.
                var vivoMessage = new Dictionary<string, object>();

                // 确定推送目标
                if (!string.IsNullOrWhiteSpace(message.DeviceToken))
                {
                    // Targets are chosen by precedence: DeviceToken, then DeviceTokens, then
                    // Topic. For example, a message with DeviceToken "t1" and DeviceTokens
                    // ["t2","t3"] is sent only to t1.
                    vivoMessage["regId"] = message.DeviceToken;
                }
                else if (message.DeviceTokens != null && message.DeviceTokens.Count > 0)
                {
                    vivoMessage["regIds"] = message.DeviceTokens;
                }
                else if (!string.IsNullOrWhiteSpace(message.Topic))
                {
                    vivoMessage["topic"] = message.Topic;
                }
                else
                {
                    // When no device or topic is given, the only target field written is
                    // targetType = 1.
                    vivoMessage["targetType"] = 1; // 全量推送
                }

                // 构建通知内容（通知栏消息或混合消息）
                if (message.MessageType != Enums.PushMessageType.Data)
                {
                    // Every message type other than Data gets a notification block, so Hybrid gets
                    // both this and the passThrough block below.
                    var notification = new Dictionary<string, object>
                    {
                        ["title"] = message.Title,
                        ["content"] = message.Body,
                    };

                    // Priority 1 maps to importance 4 and any other value to 3. TimeToLive is
                    // scaled from seconds to milliseconds, for example 3600 becomes 3600000.
                    // Extras entries that are not strings make group fall back to "default" and
                    // leave category as null.
                    var config = new Dictionary<string, object>
                    {
                        ["channelId"] = message.ChannelId ?? "default",
                        ["importance"] = message.Priority == 1 ? 4 : 3,
                        ["visibility"] = 1, // 0-私密，1-公开
                        ["timeout"] = message.TimeToLive * 1000, // vivo以毫秒为单位
                        ["group"] = message.Extras?.GetValueOrDefault("group") as string ?? "default",
                        ["sort"] = 0,
                        ["category"] = message.Extras?.GetValueOrDefault("category") as string
                    };

                    // 声音设置
                    if (!string.IsNullOrWhiteSpace(message.Sound) && message.Sound != "default")
                    {
                        // Combined with the else branch, sound is always present: a custom name
                        // when given, otherwise "default".
                        config["sound"] = message.Sound;
                    }
                    else
                    {
                        config["sound"] = "default";
                    }

                    // 角标设置
                    if (message.Badge > 0)
                    {
                        // A badge of zero or less leaves the key out entirely.
                        config["badge"] = message.Badge;
                    }

                    // 点击动作
                    if (!string.IsNullOrWhiteSpace(message.ClickAction))
                    {
                        // ClickAction is sent as the url with a fixed type of 1.
                        var clickAction = new
                        {
                            type = 1, // 打开应用内页面
                            url = message.ClickAction
                        };
                        config["clickAction"] = clickAction;
                    }

                    // Only string values are used; an icon extra of any other type is ignored.
                    var icon = message.Extras?.GetValueOrDefault("icon") as string;
                    if (!string.IsNullOrWhiteSpace(icon))
                    {
                        config["icon"] = icon;
                    }

                    var color = message.Extras?.GetValueOrDefault("color") as string;
                    if (!string.IsNullOrWhiteSpace(color))
                    {
                        config["color"] = color;
                    }

                    // 振动和灯光设置
                    if (message.Extras?.ContainsKey("vibrate") == true &&
                        Convert.ToBoolean(message.Extras["vibrate"]))
                    {
                        // Reached only when the extra converts to true. Convert.ToBoolean throws
                        // on a value such as the string "yes", which aborts the build and surfaces
                        // as a failed send. The same holds for lights below.
                        config["vibrate"] = true;
                    }

                    if (message.Extras?.ContainsKey("lights") == true &&
                        Convert.ToBoolean(message.Extras["lights"]))
                    {
                        config["lights"] = true;
                    }

                    // 消息类型设置
                    config["notifyType"] = message.MessageType switch
                    {
                        Enums.PushMessageType.Notification => 1, // 通知栏消息
                        Enums.PushMessageType.Hybrid => 2, // 厂商通知栏
                        _ => 1
                    };

                    // The config dictionary is nested inside notification rather than placed at
                    // the top level of the message.
                    notification["config"] = config;
                    vivoMessage["notification"] = notification;
                }

                // 构建透传消息（数据消息或混合消息）
                if (message.MessageType == Enums.PushMessageType.Data ||
                    message.MessageType == Enums.PushMessageType.Hybrid)
                {
                    // CustomData is serialized to a JSON string so that payload is always a
                    // string, or "" when there is none. isOffline is the inverse of OnlyOnline,
                    // and offlineTtl stays in seconds, unlike the millisecond timeout above.
                    var passThrough = new
                    {
                        payload = message.CustomData != null ?
                            JsonSerializer.Serialize(message.CustomData) : "",
                        isOffline = !message.OnlyOnline,
                        offlineTtl = message.TimeToLive,
                    };

                    vivoMessage["passThrough"] = passThrough;
                }

                // 消息ID和基础设置
                if (!string.IsNullOrWhiteSpace(message.MessageId))
                {
                    vivoMessage["msgId"] = message.MessageId;
                }

                // These two keys are written for every message type and target, including when
                // TimeToLive is zero.
                vivoMessage["ttl"] = message.TimeToLive;
                vivoMessage["onlyOnline"] = message.OnlyOnline;

                // 添加定时发送
                if (message.ScheduleTime != null && message.ScheduleTime > 0)
                {
                    // Only a positive schedule value is sent; null, zero or negative values mean
                    // immediate delivery.
                    vivoMessage["timeToSend"] = message.ScheduleTime.Value;
                }

                // 添加优先级设置
                vivoMessage["priority"] = message.Priority;

                // 添加确认回执设置
                vivoMessage["needAck"] = 0; // 不需要确认回执

                // 添加统计标签
                vivoMessage["statsTag"] = message.MessageId;

                // 添加应用ID和包名（如果配置了）
                if (!string.IsNullOrWhiteSpace(_config.AppId))
                {
                    // An empty or whitespace AppId omits this key. In practice no request reaches
                    // the API without one, because the token step already fails on a missing
                    // AppId.
                    vivoMessage["appId"] = _config.AppId;
                }

                if (!string.IsNullOrWhiteSpace(_config.PackageName))
                {
                    vivoMessage["packageName"] = _config.PackageName;
                }

                // 添加业务类型
                vivoMessage["businessType"] = 0;

                // The label mirrors the target precedence above: a message with no device or topic
                // key is logged under the full-push label.
                _logger.LogDebug("构建vivo推送消息完成，消息类型: {MessageType}, 目标类型: {TargetType}",
                message.MessageType,
                vivoMessage.ContainsKey("regId") ? "单设备" :
                vivoMessage.ContainsKey("regIds") ? "多设备" :
                vivoMessage.ContainsKey("topic") ? "主题" : "全量");

                return vivoMessage;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "构建vivo推送消息失败");
                // Rethrowing keeps the original stack trace and lets SendAsync or
                // SendBroadcastAsync convert the error into a VIVO_ERROR result.
                throw;
            }
        }
    }
}
