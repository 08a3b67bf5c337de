namespace Privobex.Web;

/// <summary>
/// Answers a request.
/// </summary>
public interface IHttpHandler
{
    Task ProcessRequestAsync(AhHttpContext context);
}
