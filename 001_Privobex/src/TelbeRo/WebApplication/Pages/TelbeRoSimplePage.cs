/*
 * Base page for the site. It adds the favicon and viewport tags, the site stylesheet, the code
 * highlighter, a noscript warning, the navigation bar and the footer text. InitializeAsync runs in
 * a fixed order: privilege check, noscript block, then the subclass's child controls, then the
 * highlight call, then base initialization. A subclass builds its content by overriding exactly
 * one of CreateChildControls or CreateChildControlsAsync.
 */
using System.Reflection;
using Privobex.Web;
using Privobex.Web.Controls;
using Privobex.Web.Controls.SimpleHtml;
using Privobex.Web.Handlers;
using Privobex.Web.Hosting;
using Privobex.Web.Rendering;
using Privobex.TelbeRo.WebApplication.Resources;
using Privobex.Web.PageFree;

namespace Privobex.TelbeRo.WebApplication.Pages;

#nullable enable

/// <summary>
/// Base for web pages in the application.
/// </summary>
internal abstract class TelbeRoSimplePage : SimplePageBase
{
    /// <summary>
    /// Reads the informational version once; it is null when the attribute is absent, and
    /// GetProductVersionText then uses the base text.
    /// </summary>
    private readonly static Lazy<string?> productVersion = new(() => Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion);

    /// <summary>
    /// Both flags start true, and each default virtual method clears its own flag. So a flag stays
    /// true only when a subclass overrides that method without calling base.
    /// </summary>
    private bool childControlsOverridden = true;
    private bool childControlsAsyncOverridden = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="TelbeRoSimplePage"/> class.
    /// </summary>
    protected TelbeRoSimplePage()
    {
        this.HeadContent.AddLiteral("<link rel=\"icon\" type=\"image/x-icon\" href=\"/Resources/Images/favicon.ico\" />");
        this.HeadContent.AddLiteral(" <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\"/> ");
    }

    /// <inheritdoc />
    public override bool IsDarkModeEnabled => false;
    protected override void IncludePageClientResources()
    {
        base.IncludePageClientResources();
        IncludeClientResource(ClientResources.TelbeRo_css);
        IncludeClientResource(ClientResources.Highlight.highlight_js);
    }
    protected override async Task InitializeAsync()
    {
        ValidatePrivileges();

        // The markup is built as controls and then placed as literal HTML inside a noscript
        // element, so browsers show it only when scripting is off.
        var divNoscript = new Div(InfoBox.Error(new H2("Please Enable JavaScript!"), new P("ProGet requires the use of JavaScript to function properly.  Please enable JavaScript in your browser for this site."))) { Class = "content" };
        var contentContainerNoscript = new Div(divNoscript) { Class = "content-container" };
        MainContent.Add(new LiteralHtml($"<noscript>{contentContainerNoscript}</noscript>"));

        await this.CreateChildControlsAsync();
        this.CreateChildControls();

        // For example, if only CreateChildControlsAsync is overridden, the flags end as true and
        // false and the page continues. If both are overridden, both stay true and this throws.
        if (this.childControlsAsyncOverridden && this.childControlsOverridden)
            throw new InvalidOperationException("Cannot override both CreateChildControls and CreateChildControlsAsync");

        // Added after the child controls, so highlighting runs once the document is ready and
        // covers all code blocks the subclass added.
        MainContent.Add(new JavascriptBlock("$(document).ready(function() { hljs.highlightAll(); });"));

        await base.InitializeAsync();
    }
    protected virtual void CreateChildControls() => this.childControlsOverridden = false;
    protected virtual Task CreateChildControlsAsync()
    {
        this.childControlsAsyncOverridden = false;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Modal requests use PrivobexLib's modal master page, and all others use the embedded non-modal
    /// page.
    /// </summary>
    protected override FauxMasterPage FauxMasterPage => IsModal ? global::Privobex.Web.Controls.FauxMasterPages.ModalPage : TelbeRoFauxMasterPages.NonModalPage;
    protected override string GetProductVersionText() => AH.CoalesceString(productVersion.Value, base.GetProductVersionText());

    /// <inheritdoc/>
    public sealed override ISimpleControl? GetNavigationBar()
    {
        // The logo and site name link to the root page, followed by a list of four section links.
        // The method is sealed, so every page shares this bar.
        return new Div(
            new A(
                new Img
                {
                    Classes = { "logo" },
                    Src = "/resources/images/logo.svg"
                },
                new Span("Fabrikam Security Labs")
            )
            {
                Href = RootPage.BuildUrl()
            },
            new Ul(
                new Li(new A(RootPage.BuildUrl(), "Home")),
                new Li(new A(Vulnerabilities.SearchVulnerabilitiesPage.BuildUrl(), "Vulnerabilities")),
                new Li(new A(Vulnerabilities.MaliciousPackagesPage.BuildUrl(), "Malicious Packages")),
                new Li(new A(SecLibrary.SecLibraryOverviewPage.BuildUrl(), "SEC Library"))
            )
            {
                Classes = { "navigation" }
            }
        )
        { 
            Class = "content"
        };
    }

    /// <summary>
    /// Answers 404 with the message in place of the page's content.
    /// </summary>
    protected void ShowNotFound(string message)
    {
        this.Context.Response.StatusCode = Microsoft.AspNetCore.Http.StatusCodes.Status404NotFound;
        this.Title = "Not Found";
        this.MainContent.Add(new Div(InfoBox.Error(new P(message))) { Class = "content" });
    }

    /// <summary>
    /// Runs first in InitializeAsync, before any content is built; the default does nothing.
    /// </summary>
    protected virtual void ValidatePrivileges()
    {
    }

    protected override object GetAdditionalFauxMasterPageReplacements()
    {
        // The version text comes from GetProductVersionText, so it shows the informational version
        // when present. The year is the current UTC year, read on each render.
        return new
        {
            ProductDescription = $"v{GetProductVersionText()} © {DateTime.UtcNow.Year} Fabrikam, Ltd."
        };
    }
}
