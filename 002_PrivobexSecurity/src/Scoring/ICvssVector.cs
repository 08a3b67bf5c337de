/*
 * Declares what every CVSS vector type supplies: its text form, base score calculation, a
 * format-free TryFormat and a static mapping from a score to a severity name. The default
 * IFormattable.ToString routes to the parameterless ToString and discards format and provider.
 */
namespace Privobex.Security.Scoring;

/// <summary>
/// Unconstrained interface for CVSS vectors. You cannot implement a CVSS vector
/// of different types without the static virtual interface methods.
/// </summary>
public interface ICvssVector : ISpanFormattable
{
    /// <summary>
    /// Returns the string representation of the CVSS vector.
    /// </summary>
    new string ToString();

    /// <summary>
    /// Calculates the CVSS base score (aka severity) of a CVSS vector.
    /// </summary>
    decimal CalculateBaseScore();

    /// <summary>
    /// Overload without format or provider, for callers that only need the vector text.
    /// </summary>
    bool TryFormat(Span<char> destination, out int charsWritten);

    /// <summary>
    /// Given a numeric score, returns the qualitative description of that score's severity.
    /// </summary>
    static abstract string GetQualitativeSeverity(decimal score);

    string IFormattable.ToString(string? format, IFormatProvider? formatProvider) => this.ToString();
    bool ISpanFormattable.TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format, IFormatProvider? provider) => TryFormat(destination, out charsWritten);
}
