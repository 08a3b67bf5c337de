using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Privobex.Diagnostics;
using Privobex.Web.Hosting;

namespace Privobex.Web;

public static class AhWebExtensions
{
    /// <summary>
    /// Answers every request through the registered <see cref="IAhWebModule"/>; an exception is
    /// logged and answered with 500.
    /// </summary>
    public static void UseAhWeb(this WebApplication app)
    {
        var module = app.Services.GetRequiredService<IAhWebModule>();
        app.Run(async httpContext =>
        {
            var context = new AhHttpContext(httpContext);
            AhHttpContext.Current = context;
            try
            {
                await module.ProcessRequestAsync(new AhHttpApplication(context));
            }
            catch (Exception ex)
            {
                Logger.Error($"Unhandled error processing {httpContext.Request.Path}", ex);
                if (!httpContext.Response.HasStarted)
                {
                    httpContext.Response.Clear();
                    httpContext.Response.StatusCode = StatusCodes.Status500InternalServerError;
                }
            }
        });
    }

    /// <summary>
    /// Registers the queue of work that runs in the background, outside requests.
    /// </summary>
    public static IServiceCollection AddBackgroundTaskQueue(this IServiceCollection services)
    {
        services.AddSingleton<BackgroundTaskQueue>();
        services.AddHostedService(s => s.GetRequiredService<BackgroundTaskQueue>());
        return services;
    }
}
