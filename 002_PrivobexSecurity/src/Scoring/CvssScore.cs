/*
 * Reads CVSS vector text into a score object by trying the CVSS3 parser first and falling back to
 * CVSS2, then wraps whichever succeeds in CvssScore<TVector> for that vector type. The abstract
 * base stores the base score handed to it by a subclass and leaves version and severity to the
 * subclass. Parse, the string overloads and the explicit interface members all lead to the span
 * TryParse. Formatting is delegated to the wrapped vector, so the text written is the vector, not
 * the score number.
 */
using System.Diagnostics.CodeAnalysis;
using Privobex.Security.Scoring.Cvss2;
using Privobex.Security.Scoring.Cvss3;

namespace Privobex.Security.Scoring;

/// <summary>
/// Represents a CVSS score
/// </summary>
public abstract class CvssScore : ISpanFormattable, ISpanParsable<CvssScore>
{
    /// <summary>
    /// Only derived types in this assembly can call it, and the score stays fixed for the object's
    /// lifetime.
    /// </summary>
    private protected CvssScore(decimal score) => this.BaseScore = score;

    /// <summary>Gets the major version used by this score.</summary>
    public abstract decimal Version { get; }

    /// <summary>Gets the calculated base score of the vector.</summary>
    public decimal BaseScore { get; }

    /// <summary>Gets a qualitative severity of the vector.</summary>
    public abstract string BaseSeverity { get; }

    public abstract override string ToString();
    /// <summary>
    /// Format and provider are ignored; the result is whatever the subclass's ToString returns.
    /// </summary>
    string IFormattable.ToString(string? format, IFormatProvider? formatProvider) => this.ToString();

    /// <summary>
    /// Formats the value of the current instance using the specified format.
    /// </summary>
    /// <param name="destination">When this method returns, this instance's value formatted as a span of characters.</param>
    /// <param name="charsWritten"></param>
    /// <param name="format">A span containing the characters that represent a format string.</param>
    /// <param name="provider">An optional object that supplies culture-specific formatting information.</param>
    /// <returns>A value indicating whether the formatting operation succeeded.</returns>
    public abstract bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format, IFormatProvider? provider);

    /// <summary>
    /// Converts a span that represents a CVSS vector to its equivalent CVSS score instance.
    /// </summary>
    /// <param name="s">A span that contains the CVSS vector to convert.</param>
    /// <param name="provider">An optional object that supplies culture-specific formatting information about span.</param>
    /// <returns>An object that is equivalent to the number that is contained in the span specified by s.</returns>
    /// <exception cref="FormatException"><paramref name="s"/> is not in a valid vector format.</exception>
    public static CvssScore Parse(ReadOnlySpan<char> s, IFormatProvider? provider = null)
    {
        // Text that neither parser accepts becomes a FormatException; provider is not used.
        if (TryParse(s, out var result))
            return result;
        else
            throw new FormatException("Value is not a valid CVSS3.1, CVSS3.0, or CVSS2 vector.");
    }

    /// <summary>
    /// Converts a span that represents a CVSS vector to its equivalent CVSS vector instance.
    /// </summary>
    /// <param name="s">A span that contains the CVSS vector to convert.</param>
    /// <param name="result">When this method returns, contains the parsed CVSS vector, if the parsing operation succeeded, or a default object if it failed. This parameter is passed uninitialized.</param>
    /// <returns>true if s was parsed successfully; otherwise, false.</returns>
    public static bool TryParse(ReadOnlySpan<char> s, [MaybeNullWhen(false)] out CvssScore result)
    {
        // Order matters: text accepted by both parsers is read as CVSS3, and CVSS2 is tried only
        // when CVSS3 rejects it.
        if (CVSS3.TryParse(s, out var cvss3))
        {
            result = new CvssScore<CVSS3>(cvss3);
            return true;
        }
        else if (CVSS2.TryParse(s, out var cvss2))
        {
            result = new CvssScore<CVSS2>(cvss2);
            return true;
        }

        result = null;
        return false;
    }
    /// <summary>
    /// A null string becomes an empty span, so it reaches the parsers instead of throwing here.
    /// </summary>
    public static bool TryParse([NotNullWhen(true)] string? s, [MaybeNullWhen(false)] out CvssScore result) => TryParse(s.AsSpan(), out result);

    static bool ISpanParsable<CvssScore>.TryParse(ReadOnlySpan<char> s, IFormatProvider? provider, [MaybeNullWhen(false)] out CvssScore result) => TryParse(s, out result);
    public static CvssScore Parse(string s, IFormatProvider? provider)
    {
        // Unlike TryParse, a null string throws ArgumentNullException here rather than a
        // FormatException.
        ArgumentNullException.ThrowIfNull(s);
        return Parse(s.AsSpan(), provider);
    }
    static bool IParsable<CvssScore>.TryParse([NotNullWhen(true)] string? s, IFormatProvider? provider, [MaybeNullWhen(false)] out CvssScore result)
        => TryParse(s.AsSpan(), out result);
}

/// <summary>
/// Represents a CVSS score
/// </summary>
/// <typeparam name="TVector">CVSS vector type.</typeparam>
public sealed partial class CvssScore<TVector> : CvssScore where TVector : struct, ICvssVector<TVector>
{
    public CvssScore(TVector vector) : base(vector.CalculateBaseScore()) => this.Vector = vector;

    /// <summary>Gets the CVSS vector.</summary>
    public TVector Vector { get; }

    /// <summary>Gets a qualitative severity of the vector.</summary>
    public override string BaseSeverity => TVector.GetQualitativeSeverity(this.BaseScore);

    /// <summary>Gets the major version used by this score.</summary>
    public override decimal Version => this.Vector.Version;

    /// <summary>
    /// Returns the CVSS vector as a string.
    /// </summary>
    public override string ToString() => this.Vector.ToString();

    /// <summary>
    /// Format and provider are passed unchanged to the vector's own TryFormat.
    /// </summary>
    public override bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format, IFormatProvider? provider) => this.Vector.TryFormat(destination, out charsWritten, format, provider);
}
