using Privobex.TelbeRo.WebApplication.Pages;
using Privobex.TelbeRo.WebApplication.Pages.SecLibrary;
using Privobex.TelbeRo.WebApplication.Pages.Vulnerabilities;
using Privobex.Web;
using Privobex.Web.Handlers;
using Privobex.Web.PageFree;

#nullable enable

namespace Privobex.TelbeRo.WebApplication;

internal sealed partial class TelbeRoHttpModule
{
    /// <summary>
    /// Written by hand in place of the generated body: each page's URL maps to a new instance of it.
    /// </summary>
    private static partial Handler CreatePageFreeHandler() => new PageFreeHandler(new Dictionary<string, Func<IHttpHandler>>
    {
        [RootPage.BuildUrl()] = () => new RootPage(),
        [SearchVulnerabilitiesPage.BuildUrl()] = () => new SearchVulnerabilitiesPage(),
        [MaliciousPackagesPage.BuildUrl()] = () => new MaliciousPackagesPage(),
        [SecLibraryOverviewPage.BuildUrl()] = () => new SecLibraryOverviewPage()
    });
}
