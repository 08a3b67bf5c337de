/*
 * Holds one CVSS 3.0 or 3.1 base vector as its version and eight rating fields and converts it to
 * and from its "CVSS:3.x/..." text code. CalculateBaseScore follows the published 3.x base
 * formula with its round-up rule, and GetQualitativeSeverity maps a score to the 3.x bands.
 */
using System.Diagnostics.CodeAnalysis;

namespace Privobex.Security.Scoring.Cvss3;

public readonly struct CVSS3 : ICvssVector<CVSS3>
{
    private readonly decimal version;

    public CVSS3(decimal version) => this.version = version;

    /// <summary>3.0 or 3.1, as given by the vector's prefix.</summary>
    public decimal Version => this.version;

    /// <summary>
    /// Each metric holds the position of its letter in that metric's letter string used by TryParse
    /// and ToString, so "AV:N" gives AttackVector 3 (N in "PLAN") and "AC:H" gives AttackComplexity
    /// 1.
    /// </summary>
    public AttackVectorMetric AttackVector { get; init; }
    public AttackComplexityMetric AttackComplexity { get; init; }
    public Metric PrivilegesRequired { get; init; }
    public UserInteractionMetric UserInteraction { get; init; }
    public ScopeMetric Scope { get; init; }
    public Metric ConfidentialityImpact { get; init; }
    public Metric IntegrityImpact { get; init; }
    public Metric AvailabilityImpact { get; init; }

    public static CVSS3 Parse(ReadOnlySpan<char> s)
    {
        if (TryParse(s, out var vector))
            return vector;
        else
            throw new FormatException("Invalid CVSS3 vector string.");
    }
    /// <summary>
    /// These overloads ignore the provider and run the same parse.
    /// </summary>
    public static CVSS3 Parse(ReadOnlySpan<char> s, IFormatProvider? provider) => Parse(s);
    public static CVSS3 Parse(string s, IFormatProvider? provider) => Parse(s.AsSpan());
    public static bool TryParse(ReadOnlySpan<char> s, IFormatProvider? provider, out CVSS3 result) => TryParse(s, out result);
    /// <summary>
    /// A null string becomes an empty span, which has no prefix, so the result is false.
    /// </summary>
    public static bool TryParse([NotNullWhen(true)] string? s, IFormatProvider? provider, out CVSS3 result) => TryParse(s.AsSpan(), out result);

    /// <summary>
    /// Needs the "CVSS:3.0/" or "CVSS:3.1/" prefix and then each of the eight base metrics exactly
    /// once, in any order; an unknown key or value, a repeated or missing key fails.
    /// </summary>
    public static bool TryParse(ReadOnlySpan<char> s, out CVSS3 value)
    {
        value = default;
        decimal version;
        // The prefix must match exactly, case included, so "cvss:3.1/" fails. Both accepted
        // prefixes are nine characters long, which the s[9..] slices below rely on.
        if (s.StartsWith("CVSS:3.0/"))
            version = 3.0M;
        else if (s.StartsWith("CVSS:3.1/"))
            version = 3.1M;
        else
            return false;

        // Slots in the order AV, AC, PR, UI, S, C, I, A; -1 means not seen yet.
        Span<int> slots = [-1, -1, -1, -1, -1, -1, -1, -1];
        foreach (var range in s[9..].Split('/'))
        {
            var entry = s[9..][range];
            var colon = entry.IndexOf(':');
            // An entry must be a key of at least one character, a colon and exactly one letter.
            // "AV:N" passes, while "AV:", "AV:NN" and ":N" fail; a missing colon gives -1, and the
            // empty piece from a trailing slash fails as well.
            if (colon < 1 || entry.Length != colon + 2)
                return false;

            var (slot, letters) = entry[..colon] switch
            {
                "AV" => (0, "PLAN"),
                "AC" => (1, "LH"),
                "PR" => (2, "NLH"),
                "UI" => (3, "NR"),
                "S" => (4, "UC"),
                "C" => (5, "NLH"),
                "I" => (6, "NLH"),
                "A" => (7, "NLH"),
                _ => (-1, "")
            };
            // The rating is the letter's index in the key's string and is case-sensitive: "PR:L"
            // gives 1 and "PR:l" gives -1. An unknown key has slot -1 and an empty string, so it
            // fails here too.
            var rating = letters.IndexOf(entry[colon + 1]);
            // A slot already set means the key appeared twice, as in "AV:N/AV:L".
            if (slot < 0 || rating < 0 || slots[slot] >= 0)
                return false;

            slots[slot] = rating;
        }

        // Any slot still at -1 means a metric was left out.
        if (slots.Contains(-1))
            return false;

        value = new CVSS3(version)
        {
            AttackVector = (AttackVectorMetric)slots[0],
            AttackComplexity = (AttackComplexityMetric)slots[1],
            PrivilegesRequired = (Metric)slots[2],
            UserInteraction = (UserInteractionMetric)slots[3],
            Scope = (ScopeMetric)slots[4],
            ConfidentialityImpact = (Metric)slots[5],
            IntegrityImpact = (Metric)slots[6],
            AvailabilityImpact = (Metric)slots[7]
        };
        return true;
    }

    /// <summary>
    /// Bands of the 3.x specification: 0 is None, then Low, Medium, High and Critical from 9.0.
    /// </summary>
    public static string GetQualitativeSeverity(decimal score)
    {
        // The arms are tried top-down, so 3.9 is Low, 4.0 Medium, 8.9 High and 9.0 Critical. A
        // score of 0.05 counts as Low, and negative scores or scores above 10 are Unknown.
        return score switch
        {
            < 0 => "Unknown",
            0 => "None",
            < 4 => "Low",
            < 7 => "Medium",
            < 9 => "High",
            <= 10 => "Critical",
            _ => "Unknown"
        };
    }

    public decimal CalculateBaseScore()
    {
        // The specification's Roundup: the smallest one-decimal number not below the input, read
        // to five decimals first.
        static decimal Roundup(decimal num)
        {
            // Worked example: 4.02 becomes 402000, which is not a multiple of 10000, so the result
            // is (40 + 1) / 10 = 4.1. By contrast, 4.0 becomes 400000 and stays 4.0.
            var intInput = (long)Math.Round(num * 100000);
            return intInput % 10000 == 0 ? intInput / 100000M : (Math.Floor(intInput / 10000M) + 1) / 10;
        }

        static decimal Weight(Metric metric) => metric switch { Metric.High => 0.56M, Metric.Low => 0.22M, _ => 0M };

        var changed = this.Scope == ScopeMetric.Changed;
        var iss = 1 - (1 - Weight(this.ConfidentialityImpact)) * (1 - Weight(this.IntegrityImpact)) * (1 - Weight(this.AvailabilityImpact));
        // An unchanged scope gives 6.42 × ISS, about 5.873 in the all-High case. A changed scope
        // uses the power term instead, which Math.Pow works out in double.
        var impact = changed
            ? 7.52M * (iss - 0.029M) - 3.25M * (decimal)Math.Pow((double)(iss - 0.02M), 15)
            : 6.42M * iss;

        var av = this.AttackVector switch
        {
            AttackVectorMetric.Network => 0.85M,
            AttackVectorMetric.Adjacent => 0.62M,
            AttackVectorMetric.Local => 0.55M,
            _ => 0.2M
        };
        var ac = this.AttackComplexity == AttackComplexityMetric.Low ? 0.77M : 0.44M;
        var pr = this.PrivilegesRequired switch
        {
            Metric.None => 0.85M,
            Metric.Low => changed ? 0.68M : 0.62M,
            _ => changed ? 0.5M : 0.27M
        };
        var ui = this.UserInteraction == UserInteractionMetric.None ? 0.85M : 0.62M;
        // For AV:N/AC:L/PR:N/UI:N this is 8.22 × 0.85 × 0.77 × 0.85 × 0.85, about 3.887.
        var exploitability = 8.22M * av * ac * pr * ui;

        // An impact of zero or less, as with all three impacts None, makes the score 0 whatever
        // the exploitability.
        if (impact <= 0)
            return 0;

        // For a changed scope, the 1.08 factor is applied before the cap at 10. Worked example:
        // all High with an unchanged scope and the network case above gives 5.873 + 3.887 = 9.760,
        // rounded up to 9.8.
        return Roundup(Math.Min((changed ? 1.08M : 1M) * (impact + exploitability), 10));
    }

    public bool TryFormat(Span<char> destination, out int charsWritten)
    {
        var text = this.ToString();
        // A destination shorter than the text gets nothing written, and the method returns false
        // with charsWritten 0.
        charsWritten = text.TryCopyTo(destination) ? text.Length : 0;
        return charsWritten > 0;
    }

    public override string ToString()
    {
        // Each letter is looked up by the metric's numeric value, the reverse of TryParse; a
        // default vector prints as "CVSS:3.1/AV:P/AC:L/PR:N/UI:N/S:U/C:N/I:N/A:N".
        return $"CVSS:{(this.Version == 3.0M ? "3.0" : "3.1")}/AV:{"PLAN"[(int)this.AttackVector]}/AC:{"LH"[(int)this.AttackComplexity]}/PR:{"NLH"[(int)this.PrivilegesRequired]}/UI:{"NR"[(int)this.UserInteraction]}/S:{"UC"[(int)this.Scope]}/C:{"NLH"[(int)this.ConfidentialityImpact]}/I:{"NLH"[(int)this.IntegrityImpact]}/A:{"NLH"[(int)this.AvailabilityImpact]}";
    }

    public override bool Equals(object? obj) => obj is CVSS3 rhs && this.Equals(rhs);
    /// <summary>
    /// HashCode.Combine takes at most eight values, so the last two metrics are combined first and
    /// passed as one.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(this.version, this.AttackVector, this.AttackComplexity, this.PrivilegesRequired, this.UserInteraction, this.Scope, this.ConfidentialityImpact, HashCode.Combine(this.IntegrityImpact, this.AvailabilityImpact));

    /// <summary>
    /// The version is compared too, so a 3.0 and a 3.1 vector with the same metrics are not equal.
    /// </summary>
    public bool Equals(CVSS3 other) => this.version == other.version && this.AttackVector == other.AttackVector && this.AttackComplexity == other.AttackComplexity && this.PrivilegesRequired == other.PrivilegesRequired && this.UserInteraction == other.UserInteraction && this.Scope == other.Scope && this.ConfidentialityImpact == other.ConfidentialityImpact && this.IntegrityImpact == other.IntegrityImpact && this.AvailabilityImpact == other.AvailabilityImpact;
    public static bool operator ==(CVSS3 left, CVSS3 right) => left.Equals(right);
    public static bool operator !=(CVSS3 left, CVSS3 right) => !(left == right);
}
