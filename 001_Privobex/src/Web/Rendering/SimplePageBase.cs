using System.Net;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;

namespace Privobex.Web.Rendering;

/// <summary>
/// Controls written one after another.
/// </summary>
public sealed class ControlCollection : List<ISimpleControl>
{
    public void AddLiteral(string html) => this.Add(new LiteralHtml(html));

    public override string ToString() => string.Concat(this.Select(c => c.ToString()));
}

/// <summary>
/// A page that builds its content from controls and renders it into a master page: the head (the
/// included client resources, dependencies first and each once, then HeadContent), the navigation
/// bar, the main content, the title and the additional replacements.
/// </summary>
public abstract class SimplePageBase : IHttpHandler
{
    private readonly List<ClientResource> clientResources = [];

    public ControlCollection HeadContent { get; } = [];
    public ControlCollection MainContent { get; } = [];
    public string Title { get; set; } = string.Empty;
    /// <summary>
    /// Shows the page in the modal master page; bound from the "IsModal" argument.
    /// </summary>
    public bool IsModal { get; set; }
    public virtual bool IsDarkModeEnabled => false;
    protected AhHttpContext Context { get; private set; } = null!;
    protected abstract FauxMasterPage FauxMasterPage { get; }

    public virtual ISimpleControl? GetNavigationBar() => null;

    public async Task ProcessRequestAsync(AhHttpContext context)
    {
        this.Context = context;
        this.IncludePageClientResources();
        await this.InitializeAsync();

        var replacements = new Dictionary<string, string?>
        {
            ["Head"] = string.Concat(this.clientResources.Select(r => r.RenderTag())) + this.HeadContent,
            ["Title"] = WebUtility.HtmlEncode(this.Title),
            ["NavigationBar"] = this.GetNavigationBar()?.ToString(),
            ["MainContent"] = this.MainContent.ToString(),
            ["BodyClass"] = this.IsDarkModeEnabled ? "dark" : null
        };
        if (this.GetAdditionalFauxMasterPageReplacements() is { } additional)
        {
            foreach (var property in additional.GetType().GetProperties())
                replacements[property.Name] = WebUtility.HtmlEncode(property.GetValue(additional)?.ToString());
        }

        context.Response.ContentType = "text/html; charset=utf-8";
        await context.Response.WriteAsync(this.FauxMasterPage.Render(replacements));
    }

    /// <summary>
    /// Every page gets jquery, which page scripts use; modal pages also get their stylesheet.
    /// </summary>
    protected virtual void IncludePageClientResources()
    {
        this.IncludeClientResource(PrivobexLibCR.jquery);
        if (this.IsModal)
            this.IncludeClientResource(PrivobexLibWebCR.modal_css);
    }

    /// <summary>
    /// Includes the resource after its dependencies; a resource already included is skipped.
    /// </summary>
    protected void IncludeClientResource(ClientResource resource)
    {
        if (this.clientResources.Contains(resource))
            return;
        foreach (var dependency in resource.Dependencies)
            this.IncludeClientResource(dependency);
        this.clientResources.Add(resource);
    }

    protected virtual Task InitializeAsync() => Task.CompletedTask;

    protected virtual string GetProductVersionText() => this.GetType().Assembly.GetName().Version?.ToString() ?? string.Empty;

    protected virtual object? GetAdditionalFauxMasterPageReplacements() => null;
}
