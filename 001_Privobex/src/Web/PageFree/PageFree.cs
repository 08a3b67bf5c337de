using Privobex.Web.Handlers;

namespace Privobex.Web.PageFree;

/// <summary>
/// Marks a module whose pages are mapped by URL through a page-free handler.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class PageFreeHandlerAttribute : Attribute
{
}

/// <summary>
/// Marks the method that builds the module's page-free handler.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class GeneratedPageFreeHandlerAttribute : Attribute
{
}

/// <summary>
/// Maps page URLs, case-insensitively, to a new instance of their page on each request.
/// </summary>
public sealed class PageFreeHandler(IReadOnlyDictionary<string, Func<IHttpHandler>> pages) : Handler
{
    private readonly Dictionary<string, Func<IHttpHandler>> pages = new(pages, StringComparer.OrdinalIgnoreCase);

    public override IHttpHandler? GetHttpHandler(DynamicHttpHandlerArgs args) => this.pages.TryGetValue(args.Url, out var create) ? create() : null;
}
