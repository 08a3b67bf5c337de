/*
 * Lists the articles in the markdown folder as links to their pages, or shows a message when there
 * are none.
 */
using Privobex.TelbeRo.Configuration;
using Privobex.Web.Controls.SimpleHtml;

#nullable enable

namespace Privobex.TelbeRo.WebApplication.Pages.SecLibrary;

/// <summary>
/// Lists the markdown articles in the configured MarkdownPath folder.
/// </summary>
internal sealed class SecLibraryOverviewPage : TelbeRoSimplePage
{
    public static string BuildUrl() => "/sec-library";

    protected override void CreateChildControls()
    {
        this.Title = "SEC Library";
        var folder = TelbeRoConfig.Config.MarkdownPath;
        // An unset or missing folder gives an empty list. Names drop the .md extension and are
        // sorted.
        var articles = folder != null && Directory.Exists(folder) ? Directory.GetFiles(folder, "*.md").Select(Path.GetFileNameWithoutExtension).Order().ToList() : [];
        // BuildUrl escapes each name, and SecLibraryHandler adds .md back when it serves the
        // article.
        this.MainContent.Add(new Div(
            new H1("SEC Library"),
            articles.Count == 0 ? new P("No articles were found.") : new Ul(articles.Select(a => new Li(new A(SecLibraryHandler.BuildUrl(a!), a!))))
        )
        { Class = "content" });
    }
}
