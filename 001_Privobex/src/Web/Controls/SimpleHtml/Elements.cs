/*
 * Gives each HTML element the pages use its own Element subclass, with the tag name fixed and
 * typed properties that read and write entries of the Attributes dictionary. Children passed to a
 * constructor go through Element.Add, so text is encoded. Img and Input are void tags, so Render
 * writes no children or end tag for them.
 */
namespace Privobex.Web.Controls.SimpleHtml;

/// <summary>Represents the a HTML element.</summary>
public sealed class A : Element
{
    public A(params object?[] children) : base("a", children)
    {
    }

    /// <summary>
    /// The text goes in as a child, so it is encoded when added; the href is encoded only when
    /// rendered.
    /// </summary>
    public A(string href, string text) : base("a", text) => this.Href = href;

    public string? Href { get => this.Attributes.GetValueOrDefault("href"); set => this.Attributes["href"] = value; }
}

/// <summary>Represents the img HTML element.</summary>
public sealed class Img : Element
{
    public Img() : base("img")
    {
    }

    /// <summary>
    /// Setting Src or Alt to null keeps the key but leaves the attribute out of the output.
    /// </summary>
    public string? Src { get => this.Attributes.GetValueOrDefault("src"); set => this.Attributes["src"] = value; }
    public string? Alt { get => this.Attributes.GetValueOrDefault("alt"); set => this.Attributes["alt"] = value; }
}

/// <summary>Represents the input HTML element.</summary>
public sealed class Input : Element
{
    public Input(string type, string name, string? value) : base("input")
    {
        this.Attributes["type"] = type;
        this.Attributes["name"] = name;
        // A null value is stored but not rendered, so the input is written with no value attribute
        // at all.
        this.Attributes["value"] = value;
    }
}

/// <summary>Represents the option HTML element.</summary>
public sealed class Option : Element
{
    public Option(string value, string text, bool selected) : base("option", text)
    {
        this.Attributes["value"] = value;
        // Only a true flag adds the attribute; with false the option has no selected entry.
        if (selected)
            this.Attributes["selected"] = "selected";
    }
}

/// <summary>Represents the select HTML element.</summary>
public sealed class Select(string name, params object?[] children) : Element("select", children)
{
    public string Name { get; } = name;

    public override void Render(TextWriter writer)
    {
        // Name is copied into the attributes at each render, so a "name" entry set through
        // Attributes is overwritten by then.
        this.Attributes["name"] = this.Name;
        base.Render(writer);
    }
}

/// <summary>Represents the form HTML element; it submits with GET to its action.</summary>
public sealed class Form : Element
{
    public Form(string action, params object?[] children) : base("form", children)
    {
        this.Attributes["action"] = action;
        this.Attributes["method"] = "get";
    }
}

/// <summary>Represents a script element holding code, written as it is.</summary>
public sealed class JavascriptBlock(string script) : Element("script", new LiteralHtml(script))
{
}

/// <summary>
/// Elements with nothing beyond a tag name; each passes its children straight to Element.
/// </summary>
public sealed class Div(params object?[] children) : Element("div", children);
public sealed class Span(params object?[] children) : Element("span", children);
public sealed class P(params object?[] children) : Element("p", children);
public sealed class H1(params object?[] children) : Element("h1", children);
public sealed class H2(params object?[] children) : Element("h2", children);
public sealed class H3(params object?[] children) : Element("h3", children);
public sealed class Ul(params object?[] children) : Element("ul", children);
public sealed class Li(params object?[] children) : Element("li", children);
public sealed class Dl(params object?[] children) : Element("dl", children);
public sealed class Dt(params object?[] children) : Element("dt", children);
public sealed class Dd(params object?[] children) : Element("dd", children);
public sealed class Label(params object?[] children) : Element("label", children);
public sealed class Button(params object?[] children) : Element("button", children);
public sealed class Strong(params object?[] children) : Element("strong", children);
public sealed class Pre(params object?[] children) : Element("pre", children);
