/*
 * Wires this web module into the PrivobexLib host and sets up request routing. On the first request,
 * BeginFirstRequestAsync hands the settings and an HTTP client source to TelbeRoConfig,
 * adds file logging when enabled, and registers the dynamic handlers. Those handlers cover
 * vulnerability details, the SEC library, URL-formatted pages, the favicon, library images,
 * PrivobexLib client resources and the assembly's own scripts and styles. After a handler is mapped,
 * PostMapRequestHandlerAsync binds HTTP arguments onto pages built on TelbeRoSimplePage.
 */
using System.Reflection;
using Privobex.TelbeRo.Configuration;
using Privobex.TelbeRo.Logging;
using Privobex.TelbeRo.WebApplication.Pages;
using Privobex.TelbeRo.WebApplication.Pages.SecLibrary;
using Privobex.TelbeRo.WebApplication.Pages.Vulnerabilities;
using Privobex.Web;
using Privobex.Web.ClientResources;
using Privobex.Web.HttpArgs;
using Privobex.Web.Handlers;
using Privobex.Web.PageFree;
using Markdig;

#nullable enable

namespace Privobex.TelbeRo.WebApplication;

[PageFreeHandler]
internal sealed partial class TelbeRoHttpModule(IHttpClientFactory httpClientFactory, PrivobexSettingsConfig configuration) : PrivobexHttpModule
{
    /// <summary>
    /// Reads the assembly file's timestamp once, on first use, and serves it as the caching
    /// validator for /pages and /controls content.
    /// </summary>
    private static readonly Lazy<DateTime> assemblyLastWriteTime = new(() => File.GetLastWriteTime(typeof(TelbeRoHttpModule).Assembly.Location));

    private readonly IHttpClientFactory httpClientFactory = httpClientFactory;
    private readonly PrivobexSettingsConfig configuration = configuration;

    /// <summary>
    /// Integrated authentication is turned off, so the user name override below just returns an
    /// empty string.
    /// </summary>
    protected override bool IntegratedAuthenticationEnabled => false;

    /// <summary>
    /// CallerFilePath fills filePath with this source file's path at the call site, so the result
    /// is that file's directory, not a runtime location.
    /// </summary>
    private static ReadOnlySpan<char> GetWebRoot([System.Runtime.CompilerServices.CallerFilePath] string? filePath = null) => Path.GetDirectoryName(filePath.AsSpan());

    protected override Task BeginFirstRequestAsync(AhHttpApplication app)
    {
        // Initialize receives delegates rather than values, so a client and the settings are
        // produced whenever the configuration asks for them.
        TelbeRoConfig.Initialize(() => this.httpClientFactory.CreateClient(), () => this.configuration);

        // Config is read only after Initialize has been given its sources; the file messenger uses
        // the configured path and minimum level.
        if (TelbeRoConfig.Config.Logging.LogEnabled)
            Diagnostics.Logger.AddMessenger(new FileSystemMessenger(TelbeRoConfig.Config.Logging.LogFilePath, TelbeRoConfig.Config.Logging.MinimumLogLevel));

        ConfigureDyanmicHttpHandling();

        return Task.CompletedTask;
    }

    protected override string GetIntegratedAuthenticationUserName(AhHttpApplication app, string logonUser)
    {
        return string.Empty;
    }

    /// <summary>
    /// Arguments are bound before the base call so the page sees its HTTP arguments when it starts
    /// processing.
    /// </summary>
    protected override Task PostMapRequestHandlerAsync(AhHttpApplication app)
    {
        // add any handler-specific initialization
        if (app.Context.Handler is TelbeRoSimplePage)
            HttpArgumentProvider.InitializeArguments(app.Context.Handler, app.Context);

        return base.PostMapRequestHandlerAsync(app);
    }

    private static void ConfigureDyanmicHttpHandling()
    {
        DynamicHttpHandling.AddDelegateHandlingAssembly(typeof(TelbeRoHttpModule).Assembly);

        // input handled stuff first
        DynamicHttpHandling.AddHandler(new VulnerabilityDetailsHandler());
        DynamicHttpHandling.AddHandler(new SecLibraryHandler());

        // this is the handler for all URL-formatted paths
        DynamicHttpHandling.AddHandler(CreatePageFreeHandler());

        DynamicHttpHandling.AddHandler(a => a.Url == "/favicon.ico", new RedirectHandler("/Resources/Images/favicon.ico", true));

        // SecLibraryImageHandler.CanGetHandler decides which URLs this handler takes.
        DynamicHttpHandling.AddHandler(SecLibraryImageHandler.CanGetHandler, new SecLibraryImageHandler());

        DynamicHttpHandling.AddHandler(a => a.Url.StartsWith("/resources/PrivobexLib", StringComparison.OrdinalIgnoreCase) && a.Url.EndsWith(".js.map"), new Handler(ctx =>
        {
            // Don't modify .js.map files, especially don't append /* inclusion indicator */, as it invalidates all mappings
        }));

        DynamicHttpHandling.AddHandler(a => a.Url.StartsWith("/resources/PrivobexLib", StringComparison.OrdinalIgnoreCase) && a.Url.EndsWith("nonmodal.css"), new Handler(ctx =>
        {
            // not used; emitted by mistake
        }));

        // This handler and the next share the same URL test and differ only in which assembly's
        // embedded resources they serve.
        DynamicHttpHandling.AddHandler(a => a.Url.StartsWith("/resources/PrivobexLib/", StringComparison.OrdinalIgnoreCase), new ClientResourceHandler(typeof(PrivobexLibCR).Assembly, "/resources"));
        DynamicHttpHandling.AddHandler(a => a.Url.StartsWith("/resources/PrivobexLib/", StringComparison.OrdinalIgnoreCase), new ClientResourceHandler(typeof(PrivobexLibWebCR).Assembly, "/resources"));


        // Serves this assembly's embedded content under /resources, /pages and /controls, with the
        // assembly as the default content source.
        DynamicHttpHandling.AddHandler(a => a.Url.StartsWith("/resources", StringComparison.OrdinalIgnoreCase) || a.Url.StartsWith("/pages", StringComparison.OrdinalIgnoreCase) || a.Url.StartsWith("/controls", StringComparison.OrdinalIgnoreCase), new ClientResourceHandler(typeof(TelbeRoHttpModule).Assembly, assemblyIsDefaultContent: true));

        // For /pages and /controls, the content type is chosen from the physical path's extension.
        // For example, a path ending in .css gets text/css, one ending in .js gets
        // application/javascript, and anything else gets text/plain. When EnableCaching returns
        // false for the assembly timestamp, a comment marker is written into the body.
        DynamicHttpHandling.AddHandler(a => a.Url.StartsWith("/pages", StringComparison.OrdinalIgnoreCase) || a.Url.StartsWith("/controls", StringComparison.OrdinalIgnoreCase), args => new Handler(ctx =>
        {
            if (ctx.Request.PhysicalPath != null)
            {
                ctx.Response.ContentType = ctx.Request.PhysicalPath.EndsWith(".css") ? "text/css" : ctx.Request.PhysicalPath.EndsWith(".js") ? "application/javascript" : "text/plain";
            }
            if (!ctx.EnableCaching(assemblyLastWriteTime.Value))
                ctx.Response.Write("/*uninclused*/");
        }).GetHttpHandler(args));
    }

    /// <summary>
    /// Builds the handler registered for URL-formatted page paths in ConfigureDyanmicHttpHandling.
    /// </summary>
    [GeneratedPageFreeHandler]
    private static partial Handler CreatePageFreeHandler();
}
