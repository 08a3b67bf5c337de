/*
 * Entry points that build and start the web host. Main blocks until shutdown, while RunAsync
 * returns a task that ends when the token is cancelled. Both use CreateHostBuilder and add the
 * developer exception page only in Development. CreateHostBuilder sets PrivobexLib's application name
 * and version, loads appsettings.json, raises the request and form size limits, and registers the
 * TelbeRoHttpModule as a singleton.
 */
using System.Reflection;
using Privobex.TelbeRo.Configuration;
using Privobex.Web;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace Privobex.TelbeRo.WebApplication;

public static class Program
{
    public static void Main(string[] args)
    {
        var app = CreateHostBuilder(args).Build();

        if (app.Environment.IsDevelopment())
            app.UseDeveloperExceptionPage();

        app.UseAhWeb();
        app.Run();
    }

    public static Task RunAsync(string[] args, CancellationToken cancellationToken)
    {
        var app = CreateHostBuilder(args).Build();

        if (app.Environment.IsDevelopment())
            app.UseDeveloperExceptionPage();

        app.UseAhWeb();

        return app.RunAsync(cancellationToken);
    }

    public static WebApplicationBuilder CreateHostBuilder(string[] args)
    {
        PrivobexLib.ApplicationName = "TelbeRo";
        PrivobexLib.ApplicationVersion = typeof(Program).Assembly.GetName().Version;
        var builder = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder(args);
        // optional is false, so startup fails when appsettings.json is missing.
        builder.Configuration.AddJsonFile(path: "appsettings.json", optional: false, reloadOnChange: false);
        builder.Services.AddHttpClient();

        builder.Services.Configure<KestrelServerOptions>(options =>
        {
            // Synchronous I/O is allowed on Kestrel requests and responses.
            options.AllowSynchronousIO = true;
            options.Limits.MaxRequestBodySize = null;
        });
        builder.Services.Configure<FormOptions>(x =>
        {
            x.ValueLengthLimit = int.MaxValue;
            x.MultipartBodyLengthLimit = long.MaxValue;
        });

        // Options delegates run in registration order, so this one sets the final Kestrel body
        // limit after the earlier null.
        builder.Services.Configure<KestrelServerOptions>(options =>
        {
            options.Limits.MaxRequestBodySize = long.MaxValue;
        });

        builder.Services.Configure<IISServerOptions>(options =>
        {
            options.MaxRequestBodySize = long.MaxValue;
        });

        // The module gets the HTTP client factory and the "Privobex.Settings" section bound to
        // PrivobexSettingsConfig.
        builder.Services.AddSingleton<IAhWebModule>(s => new TelbeRoHttpModule(s.GetRequiredService<IHttpClientFactory>(), s.GetRequiredService<IConfiguration>().GetSection(PrivobexSettingsConfig.PrivobexSettings).Get<PrivobexSettingsConfig>()));

        builder.Services.AddBackgroundTaskQueue();
        return builder;
    }
}
