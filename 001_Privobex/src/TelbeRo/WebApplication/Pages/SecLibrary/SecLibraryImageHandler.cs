using Privobex.IO;
using Privobex.Web;
using Privobex.Web.Handlers;

#nullable enable

namespace Privobex.TelbeRo.WebApplication.Pages.SecLibrary;

/// <summary>
/// Serves the images that the articles reference from beside them in the MarkdownPath folder.
/// </summary>
internal sealed class SecLibraryImageHandler : IDynamicHttpHandler
{
    /// <summary>
    /// Takes /sec-library/ URLs that name an existing image file.
    /// </summary>
    public static bool CanGetHandler(DynamicHttpHandlerArgs args) => SecLibraryHandler.GetFilePath(args.Url) is { } path && FileTypes.GetContentType(path).StartsWith("image/") && File.Exists(path);

    public IHttpHandler? GetHttpHandler(DynamicHttpHandlerArgs args)
    {
        var path = SecLibraryHandler.GetFilePath(args.Url)!;
        return new Handler(ctx =>
        {
            ctx.Response.ContentType = FileTypes.GetContentType(path);
            if (!ctx.EnableCaching(File.GetLastWriteTimeUtc(path)))
                ctx.HttpContext.Response.SendFileAsync(path).GetAwaiter().GetResult();
        });
    }
}
