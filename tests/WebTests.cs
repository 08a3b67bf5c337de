/*
 * Runs the web program in-process against the shared test database and checks pages and resources
 * through HTTP. `TestWebSite` first makes sure the database and configuration exist, then starts
 * the program on a free loopback port. It polls a stylesheet until the program answers and hands
 * out one client that does not follow redirects. The tests insert data through `DB`, request
 * pages, and check markup, status codes, content types, conditional caching and the log file.
 */
using System.Net;
using System.Net.Sockets;
using Privobex.Diagnostics;
using Privobex.Security;
using Privobex.TelbeRo.Configuration;
using Privobex.TelbeRo.Data;
using Privobex.TelbeRo.WebApplication;

namespace Security.Tests;

/// <summary>
/// Starts the web program once, on a free port, against the test database.
/// </summary>
public static class TestWebSite
{
    /// <summary>
    /// Created once, on first use, by whichever test asks for `Client` first.
    /// </summary>
    private static readonly Lazy<HttpClient> client = new(() =>
    {
        // The program needs `TelbeRoConfig` and the database to be set up, so both are started
        // first.
        _ = TestDatabase.Port;
        // Binding port 0 makes the OS choose a free port. The listener is stopped right after so
        // the program can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        // The returned task is discarded, so the program keeps running for the rest of the test
        // process.
        _ = Program.RunAsync(["--urls", url, "--contentRoot", AppContext.BaseDirectory], CancellationToken.None);
        // Redirects are not followed, so the favicon test sees the 301 itself.
        var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(url) };
        // Tries up to 100 times, 100 ms apart, which is about 10 seconds. Only
        // `HttpRequestException` is caught, so any HTTP response, even an error status, counts as
        // started.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                // Blocks on the request because the `Lazy` factory is synchronous.
                client.GetAsync("/resources/styles/TelbeRo.css").GetAwaiter().GetResult();
                return client;
            }
            catch (HttpRequestException)
            {
                Thread.Sleep(100);
            }
        }
        throw new TimeoutException("The web program did not start.");
    });

    public static HttpClient Client => client.Value;

    /// <summary>
    /// Returns the status and full body, and disposes the response before returning.
    /// </summary>
    public static async Task<(HttpStatusCode Status, string Body)> GetAsync(string url)
    {
        using var response = await Client.GetAsync(url);
        return (response.StatusCode, await response.Content.ReadAsStringAsync());
    }
}

[Collection("Database")]
public class WebTests
{
    /// <summary>
    /// Ensures the database and configuration exist even for tests that call `DB` before touching
    /// the web client.
    /// </summary>
    public WebTests() => _ = TestDatabase.Port;

    [Fact]
    public async Task Home_page_shows_the_statistics()
    {
        TestDatabase.AddVulnerability("GHSA-web-home");
        // Counts are read right before the request. The shared collection keeps other database
        // tests from changing them in between.
        var (vulnerabilities, malicious, analyses) = DB.Vulnerabilities_GetVulnerabilitityStatistics();
        var (status, body) = await TestWebSite.GetAsync("/");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains($"<strong>{vulnerabilities}</strong><a href=\"/vulnerabilities\">", body);
        Assert.Contains($"<strong>{malicious}</strong><a href=\"/malicious-packages\">", body);
        Assert.Contains($"<strong>{analyses}</strong>", body);
        Assert.Contains("/resources/PrivobexLib/jquery/jquery.min.js", body);
    }

    [Fact]
    public async Task Search_binds_its_filters_from_the_query_string_and_pages()
    {
        string scored = TestDatabase.AddVulnerability("GHSA-web-find-1", "AV:N/AC:L/Au:N/C:N/I:N/A:C");
        string unscored = TestDatabase.AddVulnerability("GHSA-web-find-2");

        // Two records match and `Take=1` shows one, so a "Next" link must appear.
        var (_, all) = await TestWebSite.GetAsync("/vulnerabilities?Search=GHSA-web-find&Take=1");
        Assert.Contains("Next", all);
        // The readable range contains characters the page may HTML-encode, so the body is decoded
        // before comparing.
        Assert.Contains("left-pad (npm) " + AffectedVersionRange.Parse("[1.0.0,1.3.0)").ToString("D"), WebUtility.HtmlDecode(all));
        // `IncludeNoScore=No` must drop the record added without a CVSS vector.
        var (_, filtered) = await TestWebSite.GetAsync("/vulnerabilities?Search=GHSA-web-find&IncludeNoScore=No");
        Assert.Contains($"/vulnerability/{scored}", filtered);
        Assert.DoesNotContain($"/vulnerability/{unscored}", filtered);
        // The filter's select element must show the bound value as selected.
        Assert.Contains("<option value=\"No\" selected=\"selected\">", filtered);
        // "many" and "Maybe" cannot be converted, yet the page still renders and lists the scored
        // record.
        var (_, unconverted) = await TestWebSite.GetAsync("/vulnerabilities?Search=GHSA-web-find&Take=many&IncludeNoScore=Maybe");
        Assert.Contains($"/vulnerability/{scored}", unconverted);
        var (_, none) = await TestWebSite.GetAsync("/vulnerabilities?Search=nothing-matches-this");
        Assert.Contains("No vulnerabilities were found.", none);
    }

    [Fact]
    public async Task Malicious_packages_page_lists_them()
    {
        string id = TestDatabase.AddVulnerability("MAL-web-1");
        var (_, body) = await TestWebSite.GetAsync("/malicious-packages");
        // A MAL- id appears on the malicious packages page as a link to its details.
        Assert.Contains($"<a href=\"/vulnerability/{id}\">MAL-web-1", body);
    }

    [Fact]
    public async Task Details_show_the_cvss_score_and_chart_and_unknown_ids_are_not_found()
    {
        DB.Vulnerabilities_CreateOrUpdateCwe(89, "SQL Injection");
        string id = TestDatabase.AddVulnerability("GHSA-web-details", "CVSS:3.1/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H", cwes: "89");
        // The backticks in the analysis text are expected to render as a code element further
        // down.
        DB.Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(id, "Ann", "Reachable through `pad()`");

        var (status, body) = await TestWebSite.GetAsync($"/vulnerability/{id}");
        Assert.Equal(HttpStatusCode.OK, status);
        // The same CVSS 3.1 vector scores 9.8 Critical in the parser tests.
        Assert.Contains("9.8 Critical", body);
        Assert.Contains("data-vector=\"CVSS:3.1/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H\"", body);
        int jquery = body.IndexOf("jquery.min.js"), apexCss = body.IndexOf("apexcharts.css"), apex = body.IndexOf("apexcharts.js"), chart = body.IndexOf("<script src=\"/resources/scripts/cvsschart.js\">");
        // jQuery, ApexCharts CSS, ApexCharts and the chart script must load in this order, each
        // after what it depends on.
        Assert.True(jquery >= 0 && jquery < apexCss && apexCss < apex && apex < chart, "resources out of dependency order");
        // jQuery must be included exactly once.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(body, "jquery.min.js"));
        Assert.Contains("CWE-89: SQL Injection", body);
        // The second of the two newline-separated references from `AddVulnerability` becomes a
        // link.
        Assert.Contains("<a href=\"https://example.org/b\">", body);
        Assert.Contains("<strong>bold</strong>", body);
        Assert.Contains("<code>pad()</code>", body);

        Assert.Equal(HttpStatusCode.NotFound, (await TestWebSite.GetAsync("/vulnerability/no-such-id")).Status);
    }

    [Fact]
    public async Task Sec_library_lists_renders_and_serves_images_of_its_articles()
    {
        // This folder is the temporary markdown directory created when `TelbeRoConfig` was
        // initialized.
        var folder = TelbeRoConfig.Config.MarkdownPath!;
        // The article has a heading, a relative image and a fenced C# block, so the rendered page
        // can be checked for each.
        File.WriteAllText(Path.Combine(folder, "Pinning.md"), "# Pin versions\n\n![lock](lock.png)\n\n```csharp\nvar x = 1;\n```\n");
        File.WriteAllBytes(Path.Combine(folder, "lock.png"), [0x89, 0x50, 0x4E, 0x47]);

        // The listing links each article by its file name without the .md extension.
        Assert.Contains("<a href=\"/sec-library/Pinning\">Pinning</a>", (await TestWebSite.GetAsync("/sec-library")).Body);
        var (_, article) = await TestWebSite.GetAsync("/sec-library/Pinning");
        Assert.Contains("<img src=\"lock.png\" alt=\"lock\" />", article);
        Assert.Contains("<code class=\"language-csharp\">", article);
        using var image = await TestWebSite.Client.GetAsync("/sec-library/lock.png");
        // The content type follows the .png extension. The four bytes written above come back
        // unchanged.
        Assert.Equal("image/png", image.Content.Headers.ContentType?.MediaType);
        Assert.Equal(4, (await image.Content.ReadAsByteArrayAsync()).Length);
        Assert.Equal(HttpStatusCode.NotFound, (await TestWebSite.GetAsync("/sec-library/Missing")).Status);
        Assert.Equal(HttpStatusCode.NotFound, (await TestWebSite.GetAsync("/sec-library/missing.png")).Status);
    }

    [Fact]
    public async Task Favicon_redirects_and_program_and_framework_resources_are_served_and_cached()
    {
        using var favicon = await TestWebSite.Client.GetAsync("/favicon.ico");
        // The client does not follow redirects, so the 301 is seen directly. Its Location is then
        // fetched to check that the target exists.
        Assert.Equal(HttpStatusCode.MovedPermanently, favicon.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await TestWebSite.GetAsync(favicon.Headers.Location!.ToString())).Status);

        using var css = await TestWebSite.Client.GetAsync("/resources/styles/TelbeRo.css");
        Assert.Equal("text/css", css.Content.Headers.ContentType?.MediaType);
        foreach (var url in new[] { "/resources/scripts/apexcharts/apexcharts.js", "/resources/scripts/highlight/highlight.min.js", "/resources/scripts/highlight/vs.css", "/resources/scripts/cvsschart.js", "/resources/images/logo.svg" })
            Assert.Equal(HttpStatusCode.OK, (await TestWebSite.GetAsync(url)).Status);

        var (status, jquery) = await TestWebSite.GetAsync("/resources/PrivobexLib/jquery/jquery.min.js");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains("jQuery", jquery);

        using var request = new HttpRequestMessage(HttpMethod.Get, "/resources/styles/TelbeRo.css");
        // Sending back the Last-Modified value from the first response must produce 304 Not
        // Modified.
        request.Headers.IfModifiedSince = css.Content.Headers.LastModified;
        using var cached = await TestWebSite.Client.SendAsync(request);
        Assert.Equal(HttpStatusCode.NotModified, cached.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await TestWebSite.GetAsync("/resources/nothing.js")).Status);

        using var unincluded = await TestWebSite.Client.GetAsync("/pages/site.css");
        // A stylesheet under /pages is also served, with a CSS content type.
        Assert.Equal("text/css", unincluded.Content.Headers.ContentType?.MediaType);
        Assert.Equal("/*uninclused*/", await unincluded.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Log_file_gets_messages_at_or_above_the_minimum_level_when_logging_is_enabled()
    {
        // Makes sure the program is running before logging.
        await TestWebSite.GetAsync("/");
        Logger.Log(MessageLevel.Debug, "web-test debug message");
        Logger.Log(MessageLevel.Warning, "web-test warning message");
        // Reads every file in the configured log folder, since the file name is not fixed here.
        var log = string.Concat(Directory.GetFiles(TelbeRoConfig.Config.Logging.LogFilePath).Select(File.ReadAllText));
        Assert.Contains("Warning: web-test warning message", log);
        // Initialization set the minimum level to Warning, so the debug message must be filtered
        // out.
        Assert.DoesNotContain("web-test debug message", log);
    }
}
