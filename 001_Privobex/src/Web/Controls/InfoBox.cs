using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls;

/// <summary>
/// A highlighted box with a message.
/// </summary>
public static class InfoBox
{
    public static Div Error(params object?[] children) => new(children) { Class = "info-box error" };
}
