/*
 * Builds the home page from one statistics call, showing three counts, each beside a link to the
 * page that lists those items.
 */
using Privobex.TelbeRo.Data;
using Privobex.Web.Controls.SimpleHtml;

#nullable enable

namespace Privobex.TelbeRo.WebApplication.Pages;

/// <summary>
/// The home page: how many vulnerabilities, malicious packages and analyses the database holds.
/// </summary>
internal sealed class RootPage : TelbeRoSimplePage
{
    public static string BuildUrl() => "/";

    protected override async Task CreateChildControlsAsync()
    {
        this.Title = "Fabrikam Security Labs";
        // Any of the three counts may be null, and a null count is shown as 0.
        var (vulnerabilities, maliciousPackages, analyses) = await DB.Vulnerabilities_GetVulnerabilitityStatisticsAsync();
        // The analyses link reuses the search page with ShowOnlyPrivobexAnalysis=Yes in the query
        // string, so it opens already filtered.
        this.MainContent.Add(new Div(
            new H1("Fabrikam Security Labs"),
            new Div(
                new Div(new Strong(vulnerabilities ?? 0), new A(Vulnerabilities.SearchVulnerabilitiesPage.BuildUrl(), "Vulnerabilities")),
                new Div(new Strong(maliciousPackages ?? 0), new A(Vulnerabilities.MaliciousPackagesPage.BuildUrl(), "Malicious Packages")),
                new Div(new Strong(analyses ?? 0), new A(Vulnerabilities.SearchVulnerabilitiesPage.BuildUrl() + "?ShowOnlyPrivobexAnalysis=Yes", "Analyses"))
            )
            { Class = "statistics" }
        )
        { Class = "content" });
    }
}
