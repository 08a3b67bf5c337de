using Markdig;
using Privobex.TelbeRo.Configuration;
using Privobex.Web;
using Privobex.Web.Controls;
using Privobex.Web.Controls.SimpleHtml;
using Privobex.Web.Handlers;

#nullable enable

namespace Privobex.TelbeRo.WebApplication.Pages.SecLibrary;

/// <summary>
/// Renders the markdown article {name}.md of the MarkdownPath folder at /sec-library/{name}; a
/// missing article answers 404. URLs with an extension are left to the image handler.
/// </summary>
internal sealed class SecLibraryHandler : TelbeRoSimplePage, IDynamicHttpHandler
{
    internal const string UrlPrefix = "/sec-library/";
    private static readonly MarkdownPipeline markdownPipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();
    private readonly string? name;

    public SecLibraryHandler()
    {
    }

    private SecLibraryHandler(string name) => this.name = name;

    public static string BuildUrl(string name) => UrlPrefix + Uri.EscapeDataString(name);

    /// <summary>
    /// Gives the path of a file in the MarkdownPath folder that a /sec-library/ URL names, or null
    /// when the URL names none.
    /// </summary>
    internal static string? GetFilePath(string url)
    {
        if (!url.StartsWith(UrlPrefix, StringComparison.OrdinalIgnoreCase) || TelbeRoConfig.Config.MarkdownPath is not { } folder)
            return null;

        var name = Path.GetFileName(Uri.UnescapeDataString(url[UrlPrefix.Length..]));
        return name.Length == 0 ? null : Path.Combine(folder, name);
    }

    public IHttpHandler? GetHttpHandler(DynamicHttpHandlerArgs args) => GetFilePath(args.Url) is { } path && !Path.HasExtension(path) ? new SecLibraryHandler(path + ".md") : null;

    protected override async Task CreateChildControlsAsync()
    {
        if (!File.Exists(this.name))
        {
            this.ShowNotFound("The article was not found.");
            return;
        }

        this.Title = Path.GetFileNameWithoutExtension(this.name);
        var markdown = await File.ReadAllTextAsync(this.name);
        this.MainContent.Add(new Div(new LiteralHtml(Markdown.ToHtml(markdown, markdownPipeline))) { Class = "content" });
    }
}
