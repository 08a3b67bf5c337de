namespace Privobex.Web;

/// <summary>
/// The program's part of the request pipeline that <see cref="AhWebExtensions.UseAhWeb"/> runs.
/// </summary>
public interface IAhWebModule
{
    Task ProcessRequestAsync(AhHttpApplication app);
}
