using System.Text.RegularExpressions;

namespace Privobex.Web.Controls;

/// <summary>
/// An HTML template whose {{Name}} placeholders a page fills when it renders; a placeholder with
/// no value is left empty.
/// </summary>
public sealed partial class FauxMasterPage
{
    private readonly string template;

    private FauxMasterPage(string template) => this.template = template;

    public static FauxMasterPage Load(Stream stream)
    {
        using var reader = new StreamReader(stream);
        return new FauxMasterPage(reader.ReadToEnd());
    }

    public string Render(IReadOnlyDictionary<string, string?> replacements) => PlaceholderRegex().Replace(this.template, m => replacements.GetValueOrDefault(m.Groups[1].Value) ?? string.Empty);

    [GeneratedRegex(@"\{\{(\w+)\}\}")]
    private static partial Regex PlaceholderRegex();
}

/// <summary>
/// The framework's own master pages.
/// </summary>
public static class FauxMasterPages
{
    private static readonly Lazy<FauxMasterPage> modalPage = new(() => FauxMasterPage.Load(typeof(FauxMasterPages).Assembly.GetManifestResourceStream("FauxMasterPages/ModalPage.html")!));

    public static FauxMasterPage ModalPage => modalPage.Value;
}
