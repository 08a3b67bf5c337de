/*
 * Common contract for severity vectors: parse from and format to spans, and report a version.
 */
namespace Privobex.Security.Scoring;

public interface ICvssVector<TSelf> : ICvssVector, ISpanFormattable, ISpanParsable<TSelf>
    where TSelf : ICvssVector<TSelf>
{
    static abstract bool TryParse(ReadOnlySpan<char> s, out TSelf value);
    decimal Version { get; }
}
