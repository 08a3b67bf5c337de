/*
 * Models the set of product versions affected by a vulnerability as one immutable value whose
 * single data field holds null for every version, a bare version string, one bounded interval, or
 * an array of nested ranges. The factory methods and Parse choose which of these shapes to store,
 * collapsing empty input to All and a one-element list to that element. TryFormat and ToString
 * switch on the stored shape: with format "D" they write the readable comparison form, and
 * otherwise the bracket interval form that Parse reads. Array shapes format each element in turn
 * and join them with commas.
 */
using System.Buffers;
using System.Collections;
using System.Text.RegularExpressions;

namespace Privobex.Security;

/// <summary>
/// Represents version number ranges which may be used to convey which releases
/// of a product are affected by a security vulnerability.
/// </summary>
/// <remarks>
/// <para>AffectedVersionRanges use a string format to be human readable while still
/// retaining information that is meaningful to software.</para>
/// <para>The range is inclusive by default</para>
/// <list type="bullet">
///    <item><KBD>*</KBD>: all versions are affected by the vulnerability</item>
///    <item><KBD>1.2.3</KBD>: only the specified version is affected</item>
///    <item><KBD>&gt;0.1.2</KBD>: only newer versions are affected, but the specified version is not</item>
///    <item><KBD>&gt;0.1.2 &amp; &lt;1.5.1</KBD>: only versions between the specified versions are affected, but the edge cases are not</item>
///    <item><KBD>(0.1.2, 1.5.1)</KBD>: an alternate representation of the aforementioned version range</item>
/// </list>
/// </remarks>
public readonly partial struct AffectedVersionRange : ISpanFormattable, IParsable<AffectedVersionRange>
{
    /// <summary>
    /// Default value with null data, so it formats as "*", or as "(all)" with the "D" format;
    /// factories and Parse return it for empty input.
    /// </summary>
    public static readonly AffectedVersionRange All;

    /// <summary>
    /// Holds null, a string, a SingleVulnerabilityVersionRange or an AffectedVersionRange array;
    /// TryFormat and ToString dispatch on its runtime type.
    /// </summary>
    private readonly object? data;

    /// <summary>
    /// A bare version string is kept unchanged and written out verbatim under any format.
    /// </summary>
    public AffectedVersionRange(string version)
    {
        data = version;
    }

    /// <summary>
    /// Lets Parse and Multiple store an interval or an array directly.
    /// </summary>
    private AffectedVersionRange(object? data)
    {
        this.data = data;
    }

    public static AffectedVersionRange Single(string version) => new(version);
    /// <summary>
    /// An empty version makes CreateInternal return All; otherwise the upper end stays null, e.g.
    /// Minimum("1.0", true) formats as "(1.0,]".
    /// </summary>
    public static AffectedVersionRange Minimum(string version, bool exclusive) => CreateInternal(version, exclusive, null, false);
    public static AffectedVersionRange Maximum(string version, bool exclusive) => CreateInternal(null, false, version, exclusive);
    public static AffectedVersionRange Range(string? minVersion, bool minExclusive, string? maxVersion, bool maxExclusive) => CreateInternal(minVersion, minExclusive, maxVersion, maxExclusive);

    /// <summary>
    /// Null or empty input gives All, and a single element is returned unwrapped, so only two or
    /// more ranges build the array shape.
    /// </summary>
    public static AffectedVersionRange Multiple(IEnumerable<AffectedVersionRange>? ranges)
    {
        if (ranges == null)
            return All;

        var rangeArray = ranges.ToArray();

        if (rangeArray.Length == 0)
            return All;
        else if (rangeArray.Length == 1)
            return rangeArray[0];
        else
            return new(rangeArray);
    }

    /// <summary>
    /// The cast selects the IEnumerable overload instead of recursing into this one.
    /// </summary>
    public static AffectedVersionRange Multiple(params AffectedVersionRange[] ranges) => Multiple((IEnumerable<AffectedVersionRange>)ranges);

    /// <summary>
    /// Matches one bracketed interval at the start of the text: group 1 is the opening bracket,
    /// group 2 an optional lower version, group 3 the upper version after a comma, empty when none
    /// follows, and group 4 the closing bracket; versions cannot contain commas or closing brackets.
    /// </summary>
    [GeneratedRegex(@"^(?<1>[\[(])\s*(?<2>[^,\]\)]+)?\s*(,\s*(?<3>[^,\]\)]*))?\s*(?<4>[\]\)])", RegexOptions.ExplicitCapture)]
    private static partial Regex RangeRegex();

    public static AffectedVersionRange Parse(string? s)
    {
        var trimmed = s?.Trim();

        // Null text, blank text, "*" and "(all)" in any letter case all yield All.
        if (string.IsNullOrEmpty(trimmed) || trimmed == "*" || string.Equals(trimmed, "(all)", StringComparison.OrdinalIgnoreCase))
            return All;

        // Each parseNext call consumes one leading interval and adds it here; the loop stops when
        // the text is used up or the next segment does not match, keeping the intervals already
        // read.
        List<object> ranges = [];

        while (parseNext()) ;

        // Text with no leading interval is a bare version, as Single stores it; one interval is
        // stored directly; several are each wrapped, so the array shape matches the one Multiple
        // builds.
        if (ranges.Count == 0)
            return new(trimmed);
        else if (ranges.Count == 1)
            return new(ranges[0]);

        return new AffectedVersionRange(ranges.Select(r => new AffectedVersionRange(r)).ToArray());

        bool parseNext()
        {
            var match = RangeRegex().Match(trimmed);
            if (match.Success)
            {
                // A round opening bracket marks an exclusive lower bound and a square one an
                // inclusive bound.
                var exclusiveOpen = match.Groups[1].ValueSpan.Equals("(", StringComparison.Ordinal);
                var first = match.Groups[2].Value;

                // Without a second version the first fills both ends, so "[1.2.3]" becomes min and
                // max 1.2.3, both inclusive.
                var second = first;
                var exclusiveClose = false;

                if (match.Groups[3].Success)
                    second = match.Groups[3].Value;

                if (match.Groups[4].Success)
                    exclusiveClose = match.Groups[4].ValueSpan.Equals(")", StringComparison.Ordinal);

                ranges.Add(new SingleVulnerabilityVersionRange(exclusiveOpen, first, exclusiveClose, second));

                // Drops the matched text, the surrounding whitespace and any separating commas,
                // e.g. "[1.0,2.0), (3.0,4.0]" leaves "(3.0,4.0]" for the next call.
                var newTrimmed = trimmed.AsSpan(match.Length).Trim().TrimStart(',').Trim();
                trimmed = newTrimmed.Length == 0 ? string.Empty : newTrimmed.ToString();
                return !string.IsNullOrEmpty(trimmed);
            }

            return false;
        }
    }

    public override string ToString() => ToString(null, null);

    public bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format = default, IFormatProvider? provider = null)
    {
        charsWritten = 0;
        // Only the exact ordinal format "D" selects the readable form; any other format, including
        // an empty one, gives the bracket form.
        var showD = format.Equals("D", StringComparison.Ordinal);

        string s;
        switch (data)
        {
            case null:
                s = showD ? "(all)" : "*";
                if (!s.TryCopyTo(destination))
                    return false;

                charsWritten = s.Length;
                break;

            case string str:
                if (!str.TryCopyTo(destination))
                    return false;

                charsWritten = str.Length;
                break;

            case SingleVulnerabilityVersionRange svvr:
                return svvr.TryFormat(destination, out charsWritten, format, provider);

            // Each element is followed by a separator, so the destination also needs room for a
            // trailing one; running out of space anywhere returns false.
            case AffectedVersionRange[] ranges:
                var span = destination;
                foreach (var range in ranges)
                {
                    if (!range.TryFormat(span, out var rangeCharsWritten, format, provider))
                        return false;

                    span = span.Slice(rangeCharsWritten);

                    var suffix = showD ? ", " : ",";
                    if (!suffix.TryCopyTo(span))
                        return false;
                    span = span.Slice(suffix.Length);
                }
                // The trailing separator is left out of the count, e.g. "[1,2]" and "(3,4)" write
                // "[1,2],(3,4)," and report 11 characters.
                charsWritten = destination.Slice(0, destination.Length - span.Length).TrimEnd().TrimEnd(',').Length;

                break;
        }

        return true;
    }
    public string ToString(string? format, IFormatProvider? formatProvider = null)
    {
        var showD = format == "D";
        switch (data)
        {
            case string s:
                return s;
            case SingleVulnerabilityVersionRange v:
                return v.ToString(format, formatProvider);
            case AffectedVersionRange[] v:
                // Starts with a pooled 128-character buffer and doubles the rented length until
                // TryFormat fits, returning each rejected buffer to the pool.
                char[] chars = ArrayPool<char>.Shared.Rent(128);

                int charsWritten;
                while (!TryFormat(chars, out charsWritten, format, formatProvider))
                {
                    var oldLength = chars.Length;
                    ArrayPool<char>.Shared.Return(chars);
                    chars = ArrayPool<char>.Shared.Rent(oldLength * 2);
                }
                var result = chars.AsSpan(0, charsWritten).ToString();
                ArrayPool<char>.Shared.Return(chars);

                return result;
            case null:
                return showD ? "(all)" : "*";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Both ends empty gives All; an empty end is forced inclusive, so an open bound always prints
    /// as '[' or ']' in the bracket form.
    /// </summary>
    private static AffectedVersionRange CreateInternal(string? minVersion, bool minExclusive, string? maxVersion, bool maxExclusive)
    {
        if (string.IsNullOrEmpty(minVersion) && string.IsNullOrEmpty(maxVersion))
            return All;

        if (string.IsNullOrEmpty(minVersion))
            minExclusive = false;
        if (string.IsNullOrEmpty(maxVersion))
            maxExclusive = false;
        return new(new SingleVulnerabilityVersionRange(minExclusive, minVersion, maxExclusive, maxVersion));
    }

    static AffectedVersionRange IParsable<AffectedVersionRange>.Parse(string? s, IFormatProvider? provider) => Parse(s);
    /// <summary>
    /// Parse returns a value for any string, so this reports success for every input.
    /// </summary>
    static bool IParsable<AffectedVersionRange>.TryParse(string? s, IFormatProvider? provider, out AffectedVersionRange result)
    {
        result = Parse(s);
        return true;
    }

    /// <summary>
    /// One interval whose ends are optional; a null or empty version leaves that end's text out of
    /// the output.
    /// </summary>
    private sealed class SingleVulnerabilityVersionRange : ISpanFormattable
    {
        public SingleVulnerabilityVersionRange(bool exclusiveMin, string? minVersion, bool exclusiveMax, string? maxVersion)
        {
            this.ExclusiveMin = exclusiveMin;
            this.ExclusiveMax = exclusiveMax;
            this.MinVersion = minVersion;
            this.MaxVersion = maxVersion;
        }

        public bool ExclusiveMin { get; }
        public bool ExclusiveMax { get; }
        public string? MinVersion { get; }
        public string? MaxVersion { get; }

        public override string ToString() => ToString(null, null);
        public string ToString(string? format, IFormatProvider? formatProvider = null)
        {
            var minLength = MinVersion?.Length ?? 0;
            var maxLength = MaxVersion?.Length ?? 0;
            // Ten extra characters cover the widest layout TryFormat writes, so its length check
            // passes on this buffer and its result can be ignored.
            var expectedLength = minLength + maxLength + 10;
            char[] chars = ArrayPool<char>.Shared.Rent(expectedLength);

            TryFormat(chars, out var charsWritten, format, formatProvider);

            var result = chars.AsSpan(0, charsWritten).ToString();
            ArrayPool<char>.Shared.Return(chars);

            return result;
        }
        public bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format, IFormatProvider? provider = null)
        {
            var minLength = MinVersion?.Length ?? 0;
            var maxLength = MaxVersion?.Length ?? 0;
            charsWritten = 0;

            // The readable form needs at most min+max+7 characters ("> ", " & ", "≤ ") and the
            // bracket form min+max+3, so after this check the later writes fit, including the
            // unchecked " & " copy.
            if (destination.Length < minLength + maxLength + 10)
                return false;

            var span = destination;

            if (format.Equals("D", StringComparison.Ordinal))
            {
                if (!string.IsNullOrEmpty(this.MinVersion))
                {
                    // E.g. an exclusive min of 1.0 and an inclusive max of 2.0 give "> 1.0 & ≤
                    // 2.0".
                    span[0] = this.ExclusiveMin ? '>' : '≥';
                    span[1] = ' ';

                    if (!this.MinVersion.TryCopyTo(span.Slice(2)))
                        return false;

                    span = span.Slice(this.MinVersion.Length + 2);

                    // The joining " & " is written only when both ends are present.
                    if (!string.IsNullOrEmpty(this.MaxVersion))
                    {
                        " & ".CopyTo(span);
                        span = span.Slice(3);
                    }
                }

                if (!string.IsNullOrEmpty(this.MaxVersion))
                {
                    span[0] = this.ExclusiveMax ? '<' : '≤';
                    span[1] = ' ';

                    if (!this.MaxVersion.TryCopyTo(span.Slice(2)))
                        return false;

                    span = span.Slice(this.MaxVersion.Length + 2);
                }
            }
            else
            {
                // The same bounds give "(1.0,2.0]"; the comma is written even when an end is
                // missing, as in "[,2.0]".
                span[0] = this.ExclusiveMin ? '(' : '[';
                span = span.Slice(1);

                if (!string.IsNullOrEmpty(this.MinVersion))
                {
                    if (!this.MinVersion.TryCopyTo(span))
                        return false;

                    span = span.Slice(this.MinVersion.Length);
                }

                span[0] = ',';
                span = span.Slice(1);

                if (!string.IsNullOrEmpty(this.MaxVersion))
                {
                    if (!this.MaxVersion.TryCopyTo(span))
                        return false;
                    span = span.Slice(this.MaxVersion.Length);
                }
                span[0] = this.ExclusiveMax ? ')' : ']';
                span = span.Slice(1);
            }

            // The count is how far span has advanced from the start of destination.
            charsWritten = destination.Length - span.Length;
            return true;
        }
    }
}
