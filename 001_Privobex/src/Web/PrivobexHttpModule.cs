using Microsoft.AspNetCore.Http;
using Privobex.Web.Handlers;

namespace Privobex.Web;

/// <summary>
/// Runs each request: the first one calls <see cref="BeginFirstRequestAsync"/> once, then the
/// dynamic handlers map the request, <see cref="PostMapRequestHandlerAsync"/> runs and the handler
/// answers; when no handler takes the request it gets 404.
/// </summary>
public abstract class PrivobexHttpModule : IAhWebModule
{
    private readonly object firstRequestLock = new();
    private Task? firstRequest;

    protected virtual bool IntegratedAuthenticationEnabled => false;

    protected virtual Task BeginFirstRequestAsync(AhHttpApplication app) => Task.CompletedTask;

    protected virtual Task PostMapRequestHandlerAsync(AhHttpApplication app) => Task.CompletedTask;

    /// <summary>
    /// Gives the user name that database calls of the request are made for.
    /// </summary>
    protected virtual string GetIntegratedAuthenticationUserName(AhHttpApplication app, string logonUser) => logonUser;

    public async Task ProcessRequestAsync(AhHttpApplication app)
    {
        lock (this.firstRequestLock)
            this.firstRequest ??= this.BeginFirstRequestAsync(app);
        await this.firstRequest.ConfigureAwait(false);

        if (this.IntegratedAuthenticationEnabled)
            app.Context.Items["dbctx-override"] = this.GetIntegratedAuthenticationUserName(app, app.Context.HttpContext.User.Identity?.Name ?? string.Empty);

        app.Context.Handler = DynamicHttpHandling.GetHttpHandler(new DynamicHttpHandlerArgs(app.Context));
        if (app.Context.Handler == null)
        {
            app.Context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        await this.PostMapRequestHandlerAsync(app).ConfigureAwait(false);
        await app.Context.Handler.ProcessRequestAsync(app.Context).ConfigureAwait(false);
    }
}
