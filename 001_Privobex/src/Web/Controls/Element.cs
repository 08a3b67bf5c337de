/*
 * Builds HTML as a tree. An Element holds its tag name, attributes, classes and child controls,
 * and Render writes the start tag, then calls each child's Render in order, then writes the end
 * tag. Text given to Add is HTML-encoded into a LiteralHtml, which writes its string unchanged.
 * ToString returns exactly what Render writes.
 */
using System.Net;

namespace Privobex.Web.Controls;

/// <summary>
/// An HTML element with attributes and child controls; text children are HTML-encoded.
/// </summary>
public abstract class Element : ISimpleControl
{
    /// <summary>
    /// These tags are written with no end tag and no children, and the set ignores case, so "BR"
    /// counts too.
    /// </summary>
    private static readonly HashSet<string> voidElements = new(StringComparer.OrdinalIgnoreCase) { "br", "img", "input", "link", "meta", "hr" };

    protected Element(string tagName, params object?[] children)
    {
        this.TagName = tagName;
        foreach (var child in children)
            this.Add(child);
    }

    public string TagName { get; }
    public Dictionary<string, string?> Attributes { get; } = new(StringComparer.OrdinalIgnoreCase);
    public List<string> Classes { get; } = [];
    public List<ISimpleControl> Children { get; } = [];

    /// <summary>
    /// The class attribute; setting it replaces <see cref="Classes"/>.
    /// </summary>
    public string? Class
    {
        get => this.Classes.Count == 0 ? null : string.Join(' ', this.Classes);
        set
        {
            this.Classes.Clear();
            if (!string.IsNullOrWhiteSpace(value))
                this.Classes.AddRange(value.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    public string? Id { get => this.Attributes.GetValueOrDefault("id"); set => this.Attributes["id"] = value; }

    /// <summary>
    /// Adds a control, or text to encode; null adds nothing.
    /// </summary>
    public void Add(object? child)
    {
        // The checks run in this order. A control is added as it is, and a sequence of controls is
        // added item by item. Any other non-null value is added as its ToString text, encoded, so
        // 5 becomes the text "5" and "<b>" becomes "&lt;b&gt;".
        if (child is ISimpleControl control)
            this.Children.Add(control);
        else if (child is IEnumerable<ISimpleControl> controls)
            this.Children.AddRange(controls);
        else if (child != null)
            this.Children.Add(new LiteralHtml(WebUtility.HtmlEncode(child.ToString())));
    }

    public virtual void Render(TextWriter writer)
    {
        writer.Write('<');
        writer.Write(this.TagName);
        if (this.Classes.Count > 0)
            writer.Write($" class=\"{WebUtility.HtmlEncode(this.Class)}\"");
        foreach (var (name, value) in this.Attributes)
        {
            // An attribute set to null, as setting Id to null does, stays in the dictionary but is
            // not written.
            if (value != null)
                writer.Write($" {name}=\"{WebUtility.HtmlEncode(value)}\"");
        }
        writer.Write('>');
        if (voidElements.Contains(this.TagName))
            return;

        foreach (var child in this.Children)
            child.Render(writer);
        writer.Write($"</{this.TagName}>");
    }

    public override string ToString()
    {
        using var writer = new StringWriter();
        this.Render(writer);
        return writer.ToString();
    }
}

/// <summary>
/// HTML written as it is.
/// </summary>
public sealed class LiteralHtml(string html) : ISimpleControl
{
    public void Render(TextWriter writer) => writer.Write(html);
    public override string ToString() => html;
}
