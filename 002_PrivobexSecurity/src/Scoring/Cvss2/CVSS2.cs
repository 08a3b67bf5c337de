/*
 * Holds one older-format severity vector as six rating fields and converts it to and from its
 * slash-separated text code. TryParse walks the text entry by entry and fills nullable slots
 * through the TryParseMetric overloads; it builds the value only once all six slots are set.
 * ToString and TryFormat write the same fixed six-key layout back through the Format overloads.
 * CalculateBaseScore maps each rating to a weight from the nested Constants tables and combines
 * them into a score, which GetQualitativeSeverity turns into a label.
 */
using System.Numerics;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Privobex.Security.Scoring.Cvss2;

/// <summary>
/// Each enum's zero member is a valid rating, so a default value formats as
/// "AV:L/AC:H/Au:M/C:N/I:N/A:N".
/// </summary>
public readonly struct CVSS2 : ICvssVector<CVSS2>
{
    /// <summary>
    /// Each NUL is a slot that TryFormat overwrites, at indexes 3, 8, 13, 17, 21 and 25 of 26
    /// characters; changing key order or lengths here means changing those indexes too.
    /// </summary>
    private const string TemplateVector = "AV:\0/AC:\0/Au:\0/C:\0/I:\0/A:\0";

    private readonly AccessVectorMetric av;
    private readonly AccessComplexityMetric ac;
    private readonly AuthenticationMetric au;
    private readonly Metric c;
    private readonly Metric i;
    private readonly Metric a;

    /// <summary>
    /// The version is a constant rather than a stored field, so Equals and GetHashCode ignore it.
    /// </summary>
    public decimal Version => 2M;

    public AccessVectorMetric AccessVector { get => this.av; init => this.av = value; }
    public AccessComplexityMetric AccessComplexity { get => this.ac; init => this.ac = value; }
    public AuthenticationMetric Authentication { get => this.au; init => this.au = value; }

    public Metric ConfidentialityImpact { get => this.c; init => this.c = value; }
    public Metric IntegrityImpact { get => this.i; init => this.i = value; }
    public Metric AvailabilityImpact { get => this.a; init => this.a = value; }

    /// <summary>
    /// Throws FormatException on any input TryParse rejects, such as a missing or repeated key.
    /// </summary>
    public static CVSS2 Parse(ReadOnlySpan<char> s)
    {
        if (TryParse(s, out var vector))
            return vector;
        else
            throw new FormatException("Invalid CVSS2 vector string.");
    }

    public static CVSS2 Parse(ReadOnlySpan<char> s, IFormatProvider? provider) => Parse(s);
    public static CVSS2 Parse(string s, IFormatProvider? provider) => Parse(s.AsSpan());
    public static bool TryParse(ReadOnlySpan<char> s, IFormatProvider? provider, out CVSS2 result) => TryParse(s, out result);
    public static bool TryParse([NotNullWhen(true)] string? s, IFormatProvider? provider, out CVSS2 result) => TryParse(s.AsSpan(), out result);

    /// <summary>
    /// Keys may come in any order, so "C:C/AV:N/..." parses like the usual order; a repeated key,
    /// an unknown value letter or a missing slash fails. Unrecognized keys are skipped if their
    /// value is one character.
    /// </summary>
    public static bool TryParse(ReadOnlySpan<char> s, out CVSS2 value)
    {
        // Left as default on every false return, so callers never get a partly filled vector.
        value = default;
        // Text with the newer format's "CVSS:" prefix is rejected outright.
        if (s.StartsWith("CVSS:"))
            return false; // not valid for CVSS2

        var remaining = s;

        // Null means the key has not been seen yet; TryParseMetric relies on this to reject a key
        // that appears twice.
        AccessVectorMetric? av = null;
        AccessComplexityMetric? ac = null;
        AuthenticationMetric? au = null;
        Metric? c = null;
        Metric? i = null;
        Metric? a = null;

        // Each pass consumes one "K:V" or "KK:V" entry and the slash after it.
        while (remaining.Length >= 3)
        {
            // A colon at index 1 marks a one-letter key with its value at index 2, e.g. "C:P" sets
            // Partial; "AV:N" is not taken for "A:" because index 1 is 'V'.
            if (remaining[1] == ':')
            {
                switch (remaining[0])
                {
                    case 'C':
                        if (!TryParseMetric(remaining[2], ref c))
                            return false;
                        break;
                    case 'I':
                        if (!TryParseMetric(remaining[2], ref i))
                            return false;
                        break;
                    case 'A':
                        if (!TryParseMetric(remaining[2], ref a))
                            return false;
                        break;
                }
                remaining = remaining[3..];
            }
            else if (remaining[2] == ':' && remaining.Length >= 4)
            {
                // Key matching is case-sensitive, so "AU" is skipped as unknown and the text then
                // fails for lacking "Au".
                var key = remaining[..2];
                if (key.SequenceEqual("AV".AsSpan()))
                {
                    if (!TryParseMetric(remaining[3], ref av))
                        return false;
                }
                else if (key.SequenceEqual("AC".AsSpan()))
                {
                    if (!TryParseMetric(remaining[3], ref ac))
                        return false;
                }
                else if (key.SequenceEqual("Au".AsSpan()))
                {
                    if (!TryParseMetric(remaining[3], ref au))
                        return false;
                }
                // Skips key, colon and the one-character value; a longer value leaves a non-slash
                // character next and fails below.
                remaining = remaining[4..];
            }
            else
            {
                // With no colon at index 1 or 2, the text is not a key:value list.
                return false;
            }

            // A slash is required between entries; after the last entry the text may simply end.
            if (!remaining.IsEmpty)
            {
                if (remaining[0] != '/')
                    return false;

                remaining = remaining[1..];
            }
        }

        // One or two characters left after the last slash are not an entry.
        if (!remaining.IsEmpty || !av.HasValue || !ac.HasValue || !au.HasValue || !c.HasValue || !i.HasValue || !a.HasValue)
            return false;

        value = new CVSS2
        {
            AccessVector = av.GetValueOrDefault(),
            AccessComplexity = ac.GetValueOrDefault(),
            Authentication = au.GetValueOrDefault(),
            ConfidentialityImpact = c.GetValueOrDefault(),
            IntegrityImpact = i.GetValueOrDefault(),
            AvailabilityImpact = a.GetValueOrDefault()
        };

        return true;
    }

    /// <summary>
    /// The score is truncated to an integer before the comparisons, so 6.9 becomes 6 and is
    /// labelled "Medium".
    /// </summary>
    public static string GetQualitativeSeverity(decimal score)
    {
        return (int)score switch
        {
            < 0 => "Unknown",
            < 4 => "Low",
            < 7 => "Medium",
            <= 10 => "High",
            _ => "Unknown"
        };
    }

    /// <summary>
    /// Impact is 10.41 times one minus the product of the three unaffected fractions, and exploitability is
    /// twenty times the product of the access weights. When all three impacts are None, impact is
    /// 0, so fImpact is 0 and the result is 0 whatever the access ratings.
    /// </summary>
    public decimal CalculateBaseScore()
    {
        // Caps at 10 and rounds to the nearest tenth, e.g. 6.208 becomes 6.2 and 12 becomes 10.
        static decimal RoundToTenth(decimal num)
        {
            return Math.Round(Math.Min(num, 10), 1, MidpointRounding.AwayFromZero);
        }

        var confImpact = Constants.ConfidentialityIntegrityAvailability.Get(this.ConfidentialityImpact);
        var integImpact = Constants.ConfidentialityIntegrityAvailability.Get(this.IntegrityImpact);
        var availImpact = Constants.ConfidentialityIntegrityAvailability.Get(this.AvailabilityImpact);

        // Example: C:P, I:N, A:N gives 10.41 * (1 - 0.725 * 1 * 1) = 2.86275.
        var impact = 10.41M * (1 - (1 - confImpact) * (1 - integImpact) * (1 - availImpact));
        // Example: AV:N, AC:L, Au:N gives 20 * 1.0 * 0.71 * 0.704 = 9.9968.
        var exploitability = 20 * Constants.AccessVector.Get(this.AccessVector) * Constants.AccessComplexity.Get(this.AccessComplexity) * Constants.Authentication.Get(this.Authentication);
        var fImpact = impact == 0 ? 0 : 1.176M;

        return RoundToTenth((0.6M * impact + 0.4M * exploitability - 1.5M) * fImpact);
    }

    /// <summary>
    /// Copies the template so keys and slashes come from one place, then fills the six letter
    /// slots. A destination shorter than 26 characters gets nothing written and returns false.
    /// </summary>
    public bool TryFormat(Span<char> destination, out int charsWritten)
    {
        if (!TemplateVector.TryCopyTo(destination))
        {
            charsWritten = 0;
            return false;
        }

        // These indexes must match the NUL positions in TemplateVector.
        destination[3] = Format(this.AccessVector);
        destination[8] = Format(this.AccessComplexity);
        destination[13] = Format(this.Authentication);
        destination[17] = Format(this.ConfidentialityImpact);
        destination[21] = Format(this.IntegrityImpact);
        destination[25] = Format(this.AvailabilityImpact);
        charsWritten = TemplateVector.Length;
        return true;
    }

    /// <summary>
    /// Produces the same text as TryFormat, and either output parses back to an equal vector.
    /// </summary>
    public override string ToString()
    {
        return $"AV:{Format(this.AccessVector)}/AC:{Format(this.AccessComplexity)}/Au:{Format(this.Authentication)}/C:{Format(this.ConfidentialityImpact)}/I:{Format(this.IntegrityImpact)}/A:{Format(this.AvailabilityImpact)}";
    }

    /// <summary>
    /// Each overload fails if the slot is already filled, so a repeated key rejects the whole text.
    /// Otherwise it maps the letter to a rating or to null and reports whether it matched.
    /// </summary>
    private static bool TryParseMetric(char value, [NotNullWhen(true)] ref AccessVectorMetric? metric)
    {
        if (metric is not null)
            return false;

        metric = value switch
        {
            'L' => AccessVectorMetric.Local,
            'A' => AccessVectorMetric.AdjacentNetwork,
            'N' => AccessVectorMetric.Network,
            _ => null
        };

        return metric is not null;
    }
    private static bool TryParseMetric(char value, [NotNullWhen(true)] ref AccessComplexityMetric? metric)
    {
        if (metric is not null)
            return false;

        metric = value switch
        {
            'H' => AccessComplexityMetric.High,
            'M' => AccessComplexityMetric.Medium,
            'L' => AccessComplexityMetric.Low,
            _ => null
        };

        return metric is not null;
    }
    private static bool TryParseMetric(char value, [NotNullWhen(true)] ref AuthenticationMetric? metric)
    {
        if (metric is not null)
            return false;

        metric = value switch
        {
            'M' => AuthenticationMetric.Multiple,
            'S' => AuthenticationMetric.Single,
            'N' => AuthenticationMetric.None,
            _ => null
        };

        return metric is not null;
    }
    private static bool TryParseMetric(char value, [NotNullWhen(true)] ref Metric? metric)
    {
        if (metric is not null)
            return false;

        metric = value switch
        {
            'N' => Metric.None,
            'P' => Metric.Partial,
            'C' => Metric.Complete,
            _ => null
        };

        return metric is not null;
    }

    /// <summary>
    /// The Format overloads invert the TryParseMetric letter tables; a value outside the named
    /// members, as from a numeric cast, throws.
    /// </summary>
    private static char Format(Metric metric)
    {
        return metric switch
        {
            Metric.None => 'N',
            Metric.Partial => 'P',
            Metric.Complete => 'C',
            _ => throw new ArgumentOutOfRangeException(nameof(metric))
        };
    }

    private static char Format(AccessVectorMetric metric)
    {
        return metric switch
        {
            AccessVectorMetric.Local => 'L',
            AccessVectorMetric.AdjacentNetwork => 'A',
            AccessVectorMetric.Network => 'N',
            _ => throw new ArgumentOutOfRangeException(nameof(metric))
        };
    }
    private static char Format(AccessComplexityMetric metric)
    {
        return metric switch
        {
            AccessComplexityMetric.High => 'H',
            AccessComplexityMetric.Medium => 'M',
            AccessComplexityMetric.Low => 'L',
            _ => throw new ArgumentOutOfRangeException(nameof(metric))
        };
    }
    private static char Format(AuthenticationMetric metric)
    {
        return metric switch
        {
            AuthenticationMetric.Multiple => 'M',
            AuthenticationMetric.Single => 'S',
            AuthenticationMetric.None => 'N',
            _ => throw new ArgumentOutOfRangeException(nameof(metric))
        };
    }

    public override bool Equals(object? obj) => obj is CVSS2 rhs && this.Equals(rhs);
    /// <summary>
    /// Folds the six fields in a fixed order, so equal vectors hash equally.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = this.av.GetHashCode();
        hashCode = hashCode * -1521134295 + this.ac.GetHashCode();
        hashCode = hashCode * -1521134295 + this.au.GetHashCode();
        hashCode = hashCode * -1521134295 + this.c.GetHashCode();
        hashCode = hashCode * -1521134295 + this.i.GetHashCode();
        hashCode = hashCode * -1521134295 + this.a.GetHashCode();
        return hashCode;
    }

    public bool Equals(CVSS2 other) => this.av == other.av && this.ac == other.ac && this.au == other.au && this.c == other.c && this.i == other.i && this.a == other.a;
    public static bool operator ==(CVSS2 left, CVSS2 right) => left.Equals(right);
    public static bool operator !=(CVSS2 left, CVSS2 right) => !(left == right);

    /// <summary>
    /// Appends each property as "Name = value", comma-separated, and always returns true.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Version = ");
        builder.Append(this.Version.ToString());

        builder.Append(", AccessVector = ");
        builder.Append(this.AccessVector.ToString());

        builder.Append(", AccessComplexity = ");
        builder.Append(this.AccessComplexity.ToString());

        builder.Append(", Authentication = ");
        builder.Append(this.Authentication.ToString());

        builder.Append(", ConfidentialityImpact = ");
        builder.Append(this.ConfidentialityImpact.ToString());

        builder.Append(", IntegrityImpact = ");
        builder.Append(this.IntegrityImpact.ToString());

        builder.Append(", AvailabilityImpact = ");
        builder.Append(this.AvailabilityImpact.ToString());

        return true;
    }

    /// <summary>
    /// Weights for CalculateBaseScore; each Get maps a rating to its weight and throws for values
    /// outside the named members.
    /// </summary>
    private static class Constants
    {
        public static class AccessVector
        {
            public static readonly decimal Network = 1.0M;
            public static readonly decimal AdjacentNetwork = 0.646M;
            public static readonly decimal Local = 0.395M;

            public static decimal Get(AccessVectorMetric metric)
            {
                return metric switch
                {
                    AccessVectorMetric.Network => Network,
                    AccessVectorMetric.AdjacentNetwork => AdjacentNetwork,
                    AccessVectorMetric.Local => Local,
                    _ => throw new ArgumentOutOfRangeException(nameof(metric))
                };
            }
        }

        public static class AccessComplexity
        {
            public static readonly decimal Low = 0.71M;
            public static readonly decimal Medium = 0.61M;
            public static readonly decimal High = 0.35M;

            public static decimal Get(AccessComplexityMetric metric)
            {
                return metric switch
                {
                    AccessComplexityMetric.Low => Low,
                    AccessComplexityMetric.Medium => Medium,
                    AccessComplexityMetric.High => High,
                    _ => throw new ArgumentOutOfRangeException(nameof(metric))
                };
            }
        }

        public static class Authentication
        {
            public static readonly decimal Multiple = 0.45M;
            public static readonly decimal Single = 0.56M;
            public static readonly decimal None = 0.704M;
            
            public static decimal Get(AuthenticationMetric metric)
            {
                return metric switch
                {
                    AuthenticationMetric.Multiple => Multiple,
                    AuthenticationMetric.Single => Single,
                    AuthenticationMetric.None => None,
                    _ => throw new ArgumentOutOfRangeException(nameof(metric))
                };
            }
        }

        public static class ConfidentialityIntegrityAvailability
        {
            /// <summary>
            /// Because None weighs 0, impact comes out 0 when all three ratings are None.
            /// </summary>
            public static readonly decimal None = 0M;
            public static readonly decimal Partial = 0.275M;
            public static readonly decimal Complete = 0.66M;

            public static decimal Get(Metric metric)
            {
                return metric switch
                {
                    Metric.None => None,
                    Metric.Partial => Partial,
                    Metric.Complete => Complete,
                    _ => throw new ArgumentOutOfRangeException(nameof(metric))
                };
            }
        }
    }
}
