namespace Privobex.Web;

/// <summary>
/// The application as a module sees it while one request runs.
/// </summary>
public sealed class AhHttpApplication(AhHttpContext context)
{
    public AhHttpContext Context { get; } = context;
}
