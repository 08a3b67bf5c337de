namespace Privobex.Web.Handlers;

/// <summary>
/// Answers every request it is given with a delegate.
/// </summary>
public class Handler : IDynamicHttpHandler, IHttpHandler
{
    private readonly Action<AhHttpContext>? process;

    public Handler(Action<AhHttpContext> process) => this.process = process;

    protected Handler()
    {
    }

    public virtual IHttpHandler? GetHttpHandler(DynamicHttpHandlerArgs args) => this;

    public Task ProcessRequestAsync(AhHttpContext context)
    {
        this.process?.Invoke(context);
        return Task.CompletedTask;
    }
}

/// <summary>
/// Redirects to a fixed URL.
/// </summary>
public sealed class RedirectHandler(string url, bool permanent) : Handler(ctx => ctx.Response.Redirect(url, permanent))
{
}
