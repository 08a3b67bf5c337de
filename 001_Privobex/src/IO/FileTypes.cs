using Microsoft.AspNetCore.StaticFiles;

namespace Privobex.IO;

/// <summary>
/// Content types of files by their extension.
/// </summary>
public static class FileTypes
{
    private static readonly FileExtensionContentTypeProvider provider = new();

    /// <summary>
    /// Returns the content type for the path's extension, or application/octet-stream.
    /// </summary>
    public static string GetContentType(string path) => provider.TryGetContentType(path, out var type) ? type : "application/octet-stream";
}
