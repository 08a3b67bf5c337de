using System.Reflection;
using Privobex.IO;

namespace Privobex.Web.Handlers;

/// <summary>
/// Serves an assembly's embedded files by URL path, case-insensitively. With a prefix, the
/// resource name is the URL after it ("/resources/Lib/a.js" is "Lib/a.js"); as default content,
/// the whole path is the name ("Resources/styles/a.css"). Declines URLs with no such resource.
/// </summary>
public sealed class ClientResourceHandler : IDynamicHttpHandler
{
    private static readonly DateTime startTime = DateTime.UtcNow;
    private readonly Assembly assembly;
    private readonly string prefix;
    private readonly Dictionary<string, string> names;

    public ClientResourceHandler(Assembly assembly, string prefix)
    {
        this.assembly = assembly;
        this.prefix = prefix.TrimEnd('/');
        this.names = assembly.GetManifestResourceNames().ToDictionary(n => n.Replace('\\', '/'), StringComparer.OrdinalIgnoreCase);
    }

    public ClientResourceHandler(Assembly assembly, bool assemblyIsDefaultContent) : this(assembly, string.Empty)
    {
    }

    public IHttpHandler? GetHttpHandler(DynamicHttpHandlerArgs args)
    {
        var url = args.Url;
        if (!url.StartsWith(this.prefix + "/", StringComparison.OrdinalIgnoreCase))
            return null;

        if (!this.names.TryGetValue(url[(this.prefix.Length + 1)..], out var name))
            return null;

        return new Handler(ctx =>
        {
            ctx.Response.ContentType = FileTypes.GetContentType(name);
            if (ctx.EnableCaching(startTime))
                return;

            using var stream = this.assembly.GetManifestResourceStream(name)!;
            stream.CopyToAsync(ctx.HttpContext.Response.Body).GetAwaiter().GetResult();
        });
    }
}
