// vivo 推送服务器(api-push.vivo.com.cn)的替身：启动 VivoPushServerApp，地址见 appsettings.json。
await VivoPushServerApp.Create(args).RunAsync();
