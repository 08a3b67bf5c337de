/*
 * Takes filters bound from the query string, runs one search call, and renders the form, the
 * result list and paging links. The paging links rebuild the URL from the current filters, so a
 * filtered search keeps its filters from page to page.
 */
using Microsoft.AspNetCore.WebUtilities;
using Privobex.Data;
using Privobex.TelbeRo.Data;
using Privobex.Web.Controls.SimpleHtml;

#nullable enable

namespace Privobex.TelbeRo.WebApplication.Pages.Vulnerabilities;

/// <summary>
/// Searches the vulnerabilities by text, ecosystem and the four Y/N filters, a page of Take results
/// at a time; the properties are bound from the query string.
/// </summary>
internal sealed class SearchVulnerabilitiesPage : TelbeRoSimplePage
{
    public string? Search { get; set; }
    public string? Ecosystem { get; set; }
    /// <summary>
    /// Null passes to the search call unchanged, and the form shows Default for that filter.
    /// </summary>
    public YNIndicator? IncludeWithdrawn { get; set; }
    public YNIndicator? IncludeMaliciousPackages { get; set; }
    public YNIndicator? ShowOnlyPrivobexAnalysis { get; set; }
    public YNIndicator? IncludeNoScore { get; set; }
    public int Skip { get; set; }
    /// <summary>
    /// Page size. Skip counts the rows passed over, so Skip 50 with Take 25 shows the third page.
    /// </summary>
    public int Take { get; set; } = 25;

    public static string BuildUrl() => "/vulnerabilities";

    protected override async Task CreateChildControlsAsync()
    {
        this.Title = "Vulnerabilities";
        // CoalesceString with one argument turns an empty text box into null, so a blank field is
        // sent as no filter.
        var (vulnerabilities, packages) = await DB.Vulnerabilities_GetVulnerabilititesAsync(AH.CoalesceString(this.Search), AH.CoalesceString(this.Ecosystem), this.IncludeWithdrawn, this.IncludeMaliciousPackages, this.ShowOnlyPrivobexAnalysis, this.IncludeNoScore, this.Skip, this.Take);

        var paging = new Div { Class = "paging" };
        // Example: Skip 10 with Take 25 gives a Previous link to Skip 0 rather than -15.
        if (this.Skip > 0)
            paging.Add(new A(this.BuildPageUrl(Math.Max(this.Skip - this.Take, 0)), "Previous"));
        // A full page suggests more rows may follow; fewer than Take rows means this was the last
        // page, so no Next link is added.
        if (vulnerabilities.Count == this.Take)
            paging.Add(new A(this.BuildPageUrl(this.Skip + this.Take), "Next"));

        this.MainContent.Add(new Div(
            new H1("Vulnerabilities"),
            new Form(BuildUrl(),
                new Label("Search ", new Input("text", nameof(this.Search), this.Search)),
                new Label("Ecosystem ", new Input("text", nameof(this.Ecosystem), this.Ecosystem)),
                CreateIndicatorSelect(nameof(this.IncludeWithdrawn), "Withdrawn", this.IncludeWithdrawn),
                CreateIndicatorSelect(nameof(this.IncludeMaliciousPackages), "Malicious packages", this.IncludeMaliciousPackages),
                CreateIndicatorSelect(nameof(this.ShowOnlyPrivobexAnalysis), "Only analyzed", this.ShowOnlyPrivobexAnalysis),
                CreateIndicatorSelect(nameof(this.IncludeNoScore), "Without score", this.IncludeNoScore),
                new Button("Search")
            )
            { Class = "search-form" },
            VulnerabilityList.Create(vulnerabilities, packages),
            paging
        )
        { Class = "content" });
    }

    /// <summary>
    /// The Default option has an empty value and is selected while the filter is null. The Yes and
    /// No options use the enum member names.
    /// </summary>
    private static Label CreateIndicatorSelect(string name, string text, YNIndicator? value) => new(text + " ", new Select(name,
        new Option(string.Empty, "Default", value == null),
        new Option(nameof(YNIndicator.Yes), "Yes", value == YNIndicator.Yes),
        new Option(nameof(YNIndicator.No), "No", value == YNIndicator.No)));

    /// <summary>
    /// The Where drops unset filters so they do not appear in the URL, and enums are written as
    /// their names. Example: Search "ssl", Skip 25 and Take 25 give
    /// /vulnerabilities?Search=ssl&amp;Skip=25&amp;Take=25.
    /// </summary>
    private string BuildPageUrl(int skip) => QueryHelpers.AddQueryString(BuildUrl(), new Dictionary<string, string?>
    {
        [nameof(this.Search)] = this.Search,
        [nameof(this.Ecosystem)] = this.Ecosystem,
        [nameof(this.IncludeWithdrawn)] = this.IncludeWithdrawn?.ToString(),
        [nameof(this.IncludeMaliciousPackages)] = this.IncludeMaliciousPackages?.ToString(),
        [nameof(this.ShowOnlyPrivobexAnalysis)] = this.ShowOnlyPrivobexAnalysis?.ToString(),
        [nameof(this.IncludeNoScore)] = this.IncludeNoScore?.ToString(),
        [nameof(this.Skip)] = skip.ToString(),
        [nameof(this.Take)] = this.Take.ToString()
    }.Where(p => p.Value != null));
}
