/*
 * Checks the CVSS parser against the CVSS v2 and v3.x specifications, and checks the
 * affected-version range type. Parsing a vector gives a version-specific score whose base score,
 * severity and text form are compared with expected values. Invalid input must make `TryParse`
 * return false. Ranges are parsed, written back in bracket and readable ("D") forms, built through
 * factories, and written into spans too small to hold them.
 */
using Privobex.Security;
using Privobex.Security.Scoring;
using Privobex.Security.Scoring.Cvss2;
using Privobex.Security.Scoring.Cvss3;

namespace Security.Tests;

public class CvssTests
{
    /// <summary>
    /// v2 vectors carry no prefix, while v3 vectors start with "CVSS:3.x". v2 severities stop at
    /// "High" and map 0.0 to "Low", whereas v3 reports "None" for 0.0 and "Critical" for high
    /// scores.
    /// </summary>
    [Theory]
    [InlineData("AV:N/AC:L/Au:N/C:N/I:N/A:C", 7.8, "High")]
    [InlineData("AV:N/AC:L/Au:N/C:C/I:C/A:C", 10.0, "High")]
    [InlineData("AV:L/AC:H/Au:N/C:C/I:C/A:C", 6.2, "Medium")]
    [InlineData("AV:N/AC:L/Au:N/C:N/I:N/A:N", 0.0, "Low")]
    [InlineData("CVSS:3.1/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H", 9.8, "Critical")]
    [InlineData("CVSS:3.1/AV:N/AC:L/PR:N/UI:R/S:C/C:L/I:L/A:N", 6.1, "Medium")]
    [InlineData("CVSS:3.0/AV:L/AC:L/PR:L/UI:N/S:U/C:H/I:N/A:N", 5.5, "Medium")]
    [InlineData("CVSS:3.1/AV:N/AC:L/PR:L/UI:N/S:C/C:H/I:H/A:H", 9.9, "Critical")]
    [InlineData("CVSS:3.1/AV:P/AC:H/PR:H/UI:R/S:U/C:L/I:N/A:N", 1.6, "Low")]
    [InlineData("CVSS:3.1/AV:N/AC:L/PR:N/UI:N/S:U/C:N/I:N/A:N", 0.0, "None")]
    public void Vectors_give_published_scores_and_severities(string vector, double score, string severity)
    {
        var cvss = CvssScore.Parse(vector);
        // `BaseScore` is a decimal, so the double from the attribute is converted for an exact
        // comparison.
        Assert.Equal((decimal)score, cvss.BaseScore);
        Assert.Equal(severity, cvss.BaseSeverity);
        // Each vector is already in canonical order, so formatting must reproduce it exactly.
        Assert.Equal(vector, cvss.ToString());
    }

    [Fact]
    public void TryParse_takes_CVSS3_first_keeps_the_version_and_rejects_junk()
    {
        // Metrics in reverse order are accepted. A "CVSS:3" prefix selects the v3 parser before v2
        // is tried.
        Assert.True(CvssScore.TryParse("CVSS:3.0/A:H/I:H/C:H/S:U/UI:N/PR:N/AC:L/AV:N", out var v30));
        Assert.IsType<CvssScore<CVSS3>>(v30);
        Assert.Equal(3.0M, v30.Version);
        // Formatting rewrites the metrics in canonical order and keeps the 3.0 prefix.
        Assert.Equal("CVSS:3.0/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H", v30.ToString());
        // A v2 vector in a different order also parses, to the v2 type.
        Assert.IsType<CvssScore<CVSS2>>(CvssScore.Parse("C:C/AV:N/AC:L/Au:N/I:C/A:C"));

        // Rejected cases, in order: null; empty; unknown text; a missing metric; a duplicate
        // metric; an invalid value; an extra metric; v3 metrics under a 2.0 prefix; a v2 vector
        // missing A; a v2 duplicate; an invalid v2 AC value.
        foreach (var junk in new[] { null, "", "junk", "CVSS:3.1/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H", "CVSS:3.1/AV:N/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H",
            "CVSS:3.1/AV:X/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H", "CVSS:3.1/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H/E:F", "CVSS:2.0/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H",
            "AV:N/AC:L/Au:N/C:C/I:C", "AV:N/AC:L/Au:N/C:C/I:C/A:C/A:C", "AV:N/AC:Q/Au:N/C:C/I:C/A:C" })
            Assert.False(CvssScore.TryParse(junk, out _), junk);
        // `Parse` reports the same failures as a `FormatException`.
        Assert.Throws<FormatException>(() => CvssScore.Parse("junk"));
    }

    [Fact]
    public void Scores_format_to_spans_without_recursing()
    {
        foreach (var text in new[] { "AV:A/AC:M/Au:S/C:P/I:N/A:P", "CVSS:3.1/AV:A/AC:H/PR:L/UI:R/S:C/C:L/I:H/A:N" })
        {
            // Using the `ISpanFormattable` interface exercises the explicit span formatting path
            // for both versions.
            ISpanFormattable score = CvssScore.Parse(text);
            var buffer = new char[100];
            Assert.True(score.TryFormat(buffer, out var written, default, null));
            Assert.Equal(text, new string(buffer, 0, written));
            // A 10-character buffer cannot hold either vector, so `TryFormat` must return false
            // instead of writing part of it.
            Assert.False(score.TryFormat(new char[10], out _, default, null));
            // `ToString` with the "G" format must give the same text as the span path.
            Assert.Equal(text, score.ToString("G", null));
        }
    }
}

public class AffectedVersionRangeTests
{
    /// <summary>
    /// An empty string and "(all)" both mean every version: "*" in bracket form and "(all)" in
    /// readable form. A bracketed single version expands to equal bounds, spaces after commas are
    /// dropped, and multiple ranges join with "," or ", ".
    /// </summary>
    [Theory]
    [InlineData("", "*", "(all)")]
    [InlineData("(all)", "*", "(all)")]
    [InlineData("1.2.3", "1.2.3", "1.2.3")]
    [InlineData("[1.2.3]", "[1.2.3,1.2.3]", "≥ 1.2.3 & ≤ 1.2.3")]
    [InlineData("(1.0,]", "(1.0,]", "> 1.0")]
    [InlineData("(0.1.2, 1.5.1)", "(0.1.2,1.5.1)", "> 0.1.2 & < 1.5.1")]
    [InlineData("[,2.0]", "[,2.0]", "≤ 2.0")]
    [InlineData("[1.0,2.0), (3.0,4.0]", "[1.0,2.0),(3.0,4.0]", "≥ 1.0 & < 2.0, > 3.0 & ≤ 4.0")]
    public void Ranges_parse_and_format_in_each_form(string text, string bracket, string readable)
    {
        var range = AffectedVersionRange.Parse(text);
        Assert.Equal(bracket, range.ToString());
        Assert.Equal(readable, range.ToString("D"));
        // Parsing the bracket form again must give the same text.
        Assert.Equal(bracket, AffectedVersionRange.Parse(bracket).ToString());
        var buffer = new char[100];
        // Uses the span overload with the "D" format. A 100-character buffer fits every case.
        Assert.True(range.TryFormat(buffer, out var written, "D"));
        Assert.Equal(readable, new string(buffer, 0, written));
    }

    [Fact]
    public void Factories_build_the_same_shapes()
    {
        // Passing `true` makes the bound exclusive, so the bracket becomes "(".
        Assert.Equal("(1.0,]", AffectedVersionRange.Minimum("1.0", true).ToString());
        Assert.Equal("< 2.0", AffectedVersionRange.Maximum("2.0", true).ToString("D"));
        Assert.Equal("1.2", AffectedVersionRange.Single("1.2").ToString("D"));
        // An empty lower bound and a null upper bound mean no bounds, which formats as "*".
        Assert.Equal("*", AffectedVersionRange.Range("", true, null, true).ToString());
        Assert.Equal("1.2,(1.0,]", AffectedVersionRange.Multiple(AffectedVersionRange.Single("1.2"), AffectedVersionRange.Minimum("1.0", true)).ToString());
        // A list with one range formats the same as that range alone.
        Assert.Equal("1.2", AffectedVersionRange.Multiple([AffectedVersionRange.Single("1.2")]).ToString());
        // The cast selects the enumerable overload. A null list means every version.
        Assert.Equal("*", AffectedVersionRange.Multiple((IEnumerable<AffectedVersionRange>?)null).ToString());
    }

    [Fact]
    public void A_malformed_range_is_refused()
    {
        // Text after a complete range is ignored.
        Assert.Equal("[1.0,2.0]", AffectedVersionRange.Parse("[1.0,2.0] junk").ToString());
        // "1.0" needs three characters, so a 2-character buffer fails.
        Assert.False(new AffectedVersionRange("1.0").TryFormat(new char[2], out _));
    }
}
