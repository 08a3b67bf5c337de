using Microsoft.AspNetCore.Http;

namespace Privobex.Web;

/// <summary>
/// The framework's view of one request; <see cref="Current"/> is the request being processed.
/// </summary>
public sealed class AhHttpContext
{
    private static readonly AsyncLocal<AhHttpContext?> current = new();

    public AhHttpContext(HttpContext httpContext)
    {
        this.HttpContext = httpContext;
        this.Request = new AhHttpRequest(httpContext);
        this.Response = new AhHttpResponse(httpContext.Response);
    }

    public static AhHttpContext? Current { get => current.Value; internal set => current.Value = value; }

    public HttpContext HttpContext { get; }
    public AhHttpRequest Request { get; }
    public AhHttpResponse Response { get; }
    public IDictionary<object, object?> Items => this.HttpContext.Items;
    /// <summary>
    /// The handler chosen for this request.
    /// </summary>
    public IHttpHandler? Handler { get; set; }

    /// <summary>
    /// Sets Last-Modified and answers 304 when If-Modified-Since is not older; returns true when
    /// the 304 is answered and nothing more is written, false when the content must be written.
    /// </summary>
    public bool EnableCaching(DateTime lastModified)
    {
        var modified = new DateTimeOffset(lastModified.ToUniversalTime().AddTicks(-(lastModified.Ticks % TimeSpan.TicksPerSecond)), TimeSpan.Zero);
        var headers = this.HttpContext.Response.GetTypedHeaders();
        headers.LastModified = modified;
        headers.CacheControl = new() { Public = true, NoCache = true };
        var since = this.HttpContext.Request.GetTypedHeaders().IfModifiedSince;
        if (since != null && since >= modified)
        {
            this.Response.StatusCode = StatusCodes.Status304NotModified;
            return true;
        }
        return false;
    }
}

public sealed class AhHttpRequest(HttpContext httpContext)
{
    /// <summary>
    /// The request's path, such as "/resources/styles/site.css".
    /// </summary>
    public string Url => httpContext.Request.Path.Value ?? "/";

    /// <summary>
    /// The path under the content root that the URL names.
    /// </summary>
    public string? PhysicalPath => Path.Combine(httpContext.RequestServices.GetService(typeof(Microsoft.AspNetCore.Hosting.IWebHostEnvironment)) is Microsoft.AspNetCore.Hosting.IWebHostEnvironment env ? env.ContentRootPath : Environment.CurrentDirectory, this.Url.TrimStart('/'));

    public IQueryCollection QueryString => httpContext.Request.Query;
    public IFormCollection? Form => httpContext.Request.HasFormContentType ? httpContext.Request.Form : null;

    /// <summary>
    /// A query string value, or else a form value, by name.
    /// </summary>
    public string? this[string name] => httpContext.Request.Query.TryGetValue(name, out var value) ? value.ToString() : this.Form?[name].FirstOrDefault();
}

public sealed class AhHttpResponse(HttpResponse response)
{
    public string? ContentType { get => response.ContentType; set => response.ContentType = value; }
    public int StatusCode { get => response.StatusCode; set => response.StatusCode = value; }

    /// <summary>
    /// Writes text to the body; a 304 answer has no body, so nothing is written then.
    /// </summary>
    public void Write(string text)
    {
        if (this.StatusCode != StatusCodes.Status304NotModified)
            response.WriteAsync(text).GetAwaiter().GetResult();
    }

    public Task WriteAsync(string text) => this.StatusCode == StatusCodes.Status304NotModified ? Task.CompletedTask : response.WriteAsync(text);

    public void Redirect(string url, bool permanent) => response.Redirect(url, permanent);
}
