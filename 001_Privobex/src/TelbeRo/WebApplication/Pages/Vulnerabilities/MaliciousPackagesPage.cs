/*
 * Shows the malicious packages from one database call, using the same list rendering as the search
 * page.
 */
using Privobex.TelbeRo.Data;
using Privobex.Web.Controls.SimpleHtml;

#nullable enable

namespace Privobex.TelbeRo.WebApplication.Pages.Vulnerabilities;

/// <summary>
/// Lists the packages that are known to be malicious.
/// </summary>
internal sealed class MaliciousPackagesPage : TelbeRoSimplePage
{
    public static string BuildUrl() => "/malicious-packages";

    protected override async Task CreateChildControlsAsync()
    {
        this.Title = "Malicious Packages";
        // The call returns the vulnerabilities and their packages as a pair, and both go to
        // VulnerabilityList.Create together.
        var (vulnerabilities, packages) = await DB.Vulnerabilities_GetMaliciousPackagesAsync();
        this.MainContent.Add(new Div(new H1("Malicious Packages"), VulnerabilityList.Create(vulnerabilities, packages)) { Class = "content" });
    }
}
