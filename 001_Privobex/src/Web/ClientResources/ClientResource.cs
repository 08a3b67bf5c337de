namespace Privobex.Web.ClientResources;

/// <summary>
/// A stylesheet or script that a page links in its head, after the resources it depends on.
/// </summary>
public abstract class ClientResource(string url, ClientResource[] dependencies)
{
    public string Url { get; } = url;
    public IReadOnlyList<ClientResource> Dependencies { get; } = dependencies;

    /// <summary>
    /// Writes the tag that loads the resource.
    /// </summary>
    public abstract string RenderTag();
}

public sealed class StylesheetResource(string url, params ClientResource[] dependencies) : ClientResource(url, dependencies)
{
    public override string RenderTag() => $"<link rel=\"stylesheet\" href=\"{System.Net.WebUtility.HtmlEncode(this.Url)}\" />";
}

public sealed class JavascriptResource(string url, params ClientResource[] dependencies) : ClientResource(url, dependencies)
{
    public override string RenderTag() => $"<script src=\"{System.Net.WebUtility.HtmlEncode(this.Url)}\"></script>";
}

/// <summary>
/// The framework's own embedded scripts, served under /resources/PrivobexLib/.
/// </summary>
public static class PrivobexLibCR
{
    public static ClientResource jquery { get; } = new JavascriptResource("/resources/PrivobexLib/jquery/jquery.min.js");
}

/// <summary>
/// The framework's own embedded web content, such as its modal page's stylesheet.
/// </summary>
public static class PrivobexLibWebCR
{
    public static ClientResource modal_css { get; } = new StylesheetResource("/resources/PrivobexLib/web/modal.css");
}
