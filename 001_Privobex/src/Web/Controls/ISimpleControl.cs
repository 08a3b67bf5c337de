namespace Privobex.Web.Controls;

/// <summary>
/// A piece of a page that writes itself as HTML.
/// </summary>
public interface ISimpleControl
{
    void Render(TextWriter writer);
}
