/*
 * Exercises the data layer end to end. A lazily started TDS server over a new SQLite file backs
 * every `DB` call, and the same first access configures `TelbeRoConfig`, so each test touches
 * `TestDatabase.Port` before any database call. Tests cover configuration values, events,
 * execution logs read back as a tree, vulnerability create/update/analysis, search filters and
 * paging, and an error for an unknown vulnerability. All tests share one database for the whole
 * run, so tests use distinct external ids, and counts are checked with lower bounds rather than
 * exact values.
 */
using Privobex.Data;
using Privobex.Diagnostics;
using Privobex.TelbeRo.Configuration;
using Privobex.TelbeRo.Data;
using Privobex.TelbeRo.Logging;
using SqlServerStandIn;

namespace Security.Tests;

/// <summary>
/// Starts one SQL Server stand-in on a free port over a fresh SQLite file and points TelbeRoConfig at it.
/// </summary>
public static class TestDatabase
{
    /// <summary>
    /// `Lazy&lt;T&gt;` with the default thread-safety mode runs this factory at most once, even
    /// when test classes start in parallel. Both the server and the configuration therefore exist
    /// once per test run.
    /// </summary>
    private static readonly Lazy<TdsServer> server = new(() =>
    {
        // Port 0 lets the server pick a free port, which is read back through `server.Port`. The
        // file name carries a new GUID, so each run starts from an empty database.
        var server = new TdsServer(0, new Procedures($"Data Source={Path.Combine(Path.GetTempPath(), $"security-tests-{Guid.NewGuid():N}.db")}"));
        // The settings factory captures the local `server`, so the connection string always points
        // at the port it actually bound. The temporary markdown and log folders are the ones the
        // web tests write to and read from.
        TelbeRoConfig.Initialize(() => new HttpClient(), () => new PrivobexSettingsConfig
        {
            ConnectionString = ConnectionString(server.Port),
            MarkdownPath = Directory.CreateTempSubdirectory("security-library-").FullName,
            Logging = { LogEnabled = true, MinimumLogLevel = MessageLevel.Warning, LogFilePath = Directory.CreateTempSubdirectory("security-log-").FullName }
        });
        // Returning the server only after `Initialize` means any caller that reaches `Port` also
        // finds the configuration set.
        return server;
    });

    /// <summary>
    /// Encryption is turned off in the connection string.
    /// </summary>
    public static string ConnectionString(int port) => $"Server=127.0.0.1,{port};Database=Security;User Id=sa;Password=stand-in;Encrypt=false";

    /// <summary>
    /// Reading this property is what triggers the lazy start.
    /// </summary>
    public static int Port => server.Value.Port;

    /// <summary>
    /// Inserts an npm vulnerability with fixed content and returns its id. Callers vary only the
    /// external id, CVSS vector, withdrawn date and CWE list. The fixed details hold markdown and
    /// two newline-separated reference URLs, which the web tests expect to see rendered.
    /// </summary>
    public static string AddVulnerability(string externalId, string? cvss = null, DateTime? withdrawn = null, string? cwes = null)
    {
        // Forces startup before `DB` is used. The result is discarded on purpose.
        _ = Port;
        // The second tuple item, a change code, is ignored here. The one package entry is left-pad
        // with a half-open range, `[1.0.0,1.3.0)`, which the search and web tests look for.
        var (id, _) = DB.Vulnerabilities_CreateOrUpdateVulnerability("npm", "GitHub", externalId, new DateTime(2026, 3, 1, 10, 20, 30), new DateTime(2026, 2, 1), withdrawn,
            $"Summary of {externalId}", "Details **bold**", cvss, "https://example.org/a\nhttps://example.org/b", "CVE-2026-0001", cwes,
            [new TableTypes.VulnPackageEntry { PUrl_Text = "pkg:npm/left-pad", AffectedVersions_Text = "[1.0.0,1.3.0)" }], null, null);
        return id!;
    }
}

/// <summary>
/// xUnit runs the classes in one collection one after another, never in parallel. This class and
/// `WebTests` share the "Database" collection, so they never run against the shared database at the
/// same time.
/// </summary>
[Collection("Database")]
public class DatabaseTests
{
    /// <summary>
    /// Each test instance makes sure the server and configuration are up before its first `DB`
    /// call.
    /// </summary>
    public DatabaseTests() => _ = TestDatabase.Port;

    [Fact]
    public async Task Configuration_values_are_added_kept_and_set()
    {
        // Adds the key when it is missing and returns the value just stored.
        Assert.Equal("first", DB.Configuration_GetOrAddValue("Key.A", "first"));
        // The key now exists, so the value passed in ("second") is ignored and the stored "first"
        // comes back.
        Assert.Equal("first", await DB.Configuration_GetOrAddValueAsync("Key.A", "second"));
        // The non-ASCII character checks that Unicode text survives the round trip through the
        // database.
        DB.Configuration_SetValue("Key.A", "third ☃");
        Assert.Equal("third ☃", DB.Configuration_GetValue("Key.A")?.Value_Text);
        Assert.Null(await DB.Configuration_GetValueAsync("Key.Missing"));
        // The full list must include the key set above.
        Assert.Contains(await DB.Configuration_GetConfigurationAsync(), c => c.Key_Name == "Key.A");
    }

    [Fact]
    public void Events_are_raised()
    {
        // Passes if the call does not throw. Nothing is read back.
        DB.Events_RaiseEvent("VULN", 3, "Name", "Value");
    }

    [Fact]
    public void Execution_log_scopes_and_entries_read_back_as_a_tree()
    {
        // The `!.Value` calls assume each begin/create call returns an id. A null would fail the
        // test here.
        int id = DB.Executions_BeginExecution("Import")!.Value;
        int scope = DB.Executions_CreateLogScope(id, "Download", null, new DateTime(2026, 1, 1))!.Value;
        // Passing `scope` as the parent makes "Parse" a child of "Download".
        int child = DB.Executions_CreateLogScope(id, "Parse", scope, new DateTime(2026, 1, 1))!.Value;
        DB.Executions_AddLogEntry(id, child, 2, "odd line", new DateTime(2026, 1, 1, 0, 0, 1));
        // The batch method attaches entries to the parent scope. The level-1 entry sits beside the
        // child scope in the tree.
        DB.Executions_AddLogEntries(id, scope, new[] { new TableTypes.ScopedExecutionLogEntry { LogEntry_Level = 1, LogEntry_Text = "got 3 files", LogEntry_Date = new DateTime(2026, 1, 1, 0, 0, 2) } }, null);
        DB.Executions_CompleteLogScope(id, child, new DateTime(2026, 1, 1, 0, 0, 3));
        DB.Executions_CompleteExecution(id);

        var (execution, scopes, entries) = DB.Executions_GetLogEntries(id);
        // Run state and status codes are compared as one tuple, so a failure shows both.
        Assert.Equal(("C", "W"), (execution!.ExecutionRunState_Code, execution.ExecutionStatus_Code));
        // Expects the second returned scope to report 2, the level of the only entry added to the
        // child scope "Parse".
        Assert.Equal(2, scopes[1].HighestLogEntry_Level);
        // Scopes and entries are merged into one node list. `WriteText` receives the whole list so
        // it can find each node's children by parent id.
        var nodes = scopes.Cast<IScopedExecutionLogNode>().Concat(entries).ToList();
        var text = new StringWriter();
        // Only nodes with no parent start a branch. `Order()` relies on the nodes' own comparison
        // to fix the output order.
        foreach (var root in nodes.Where(n => n.ParentNodeId == null).Order())
            root.WriteText(0, text, nodes);
        var output = text.ToString();
        // Index order proves the nesting: the parent scope comes before its child scope, and the
        // child comes before its entry. The full output is passed as the failure message.
        Assert.True(output.IndexOf("Download") < output.IndexOf("Parse") && output.IndexOf("Parse") < output.IndexOf("odd line"), output);
        Assert.Contains("got 3 files", output);
        Assert.Contains(DB.Executions_GetExecutions(), e => e.Execution_Id == id);
    }

    [Fact]
    public void Running_executions_are_failed()
    {
        int id = DB.Executions_BeginExecution("Stuck")!.Value;
        // Marks every execution still running as failed, including the one begun just above.
        DB.Executions_FailExecutions();
        Assert.Equal("E", DB.Executions_GetExecutions().Single(e => e.Execution_Id == id).ExecutionStatus_Code);
    }

    [Fact]
    public async Task Vulnerability_is_created_then_unchanged_then_updated_with_its_packages_cwes_and_analysis()
    {
        DB.Vulnerabilities_CreateOrUpdateCwe(79, "Cross-site Scripting");
        // Gives CWE 79 a title before the vulnerability refers to it. CWE 89 has no title at this
        // point.
        string id = TestDatabase.AddVulnerability("GHSA-db-1", "CVSS:3.1/AV:N/AC:L/PR:N/UI:N/S:U/C:H/I:H/A:H", cwes: "79, 89");
        // Sends the same modified date with every other field null and an empty package list. The
        // expected "N" code shows that an unchanged date alone leaves the record as it was.
        var again = DB.Vulnerabilities_CreateOrUpdateVulnerability("npm", "GitHub", "GHSA-db-1", new DateTime(2026, 3, 1, 10, 20, 30), null, null, null, null, null, null, null, null, Array.Empty<TableTypes.VulnPackageEntry>(), null, null);
        Assert.Equal((id, "N"), again);
        // A later modified date makes the call an update. The update replaces the summary, the CWE
        // list (now only 79) and the package list.
        var updated = await DB.Vulnerabilities_CreateOrUpdateVulnerabilityAsync("npm", "GitHub", "GHSA-db-1", new DateTime(2026, 4, 1), null, null, "New summary", null, null, null, null, "79",
            [new TableTypes.VulnPackageEntry { PUrl_Text = "pkg:npm/%40scope/pad", AffectedVersions_Text = null }], null, null);
        Assert.Equal((id, "U"), updated);

        int analysis = DB.Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(id, "Ann", "Not reachable")!.Value;
        var (vulnerability, packages, cwes) = DB.Vulnerabilities_GetVulnerability(id);
        // Creating an analysis sets the vulnerability's analysis indicator and text.
        Assert.Equal(("New summary", YNIndicator.Yes, "Not reachable"), (vulnerability!.Summary_Text, vulnerability.HasAnalysis_Indicator, vulnerability.Analysis_Text));
        Assert.Equal(new DateTime(2026, 4, 1), vulnerability.Modified_Date);
        // The update's single package replaced the original left-pad entry.
        Assert.Equal("pkg:npm/%40scope/pad", Assert.Single(packages).PUrl_Text);
        // Only CWE 79 remains, and its title comes from the call on the first line of the test.
        Assert.Equal("Cross-site Scripting", Assert.Single(cwes).Title_Text);
        Assert.Equal("Ann", DB.Vulnerabilities_GetVulnerabilityAnalysis(analysis.ToString())?.Author_Text);
        // A second call for the same vulnerability returns the same analysis id, so the existing
        // analysis is updated rather than a new one added.
        Assert.Equal(analysis, DB.Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(id, "Bob", "Reachable"));
        Assert.Equal("Reachable", DB.Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId(id)?.Analysis_Text);
        // An unknown id yields a null list, not an exception.
        Assert.Null(DB.Vulnerabilities_GetVulnerability("no-such-id").Vulnerabilities_Extended);
    }

    [Fact]
    public void Search_filters_pages_and_counts_vulnerabilities_and_malicious_packages()
    {
        TestDatabase.AddVulnerability("GHSA-search-1", "AV:N/AC:L/Au:N/C:N/I:N/A:C");
        TestDatabase.AddVulnerability("GHSA-search-2", null);
        TestDatabase.AddVulnerability("GHSA-search-3", "AV:N/AC:L/Au:N/C:N/I:N/A:C", withdrawn: new DateTime(2026, 5, 1));
        TestDatabase.AddVulnerability("MAL-search-4", "AV:N/AC:L/Au:N/C:N/I:N/A:C");

        // Searches for "search" within npm, skipping 0 rows. The fifth flag is fixed at No, and
        // `take` limits the page. Ids are sorted so the assertions do not depend on database
        // order.
        string[] Search(YNIndicator withdrawn, YNIndicator malicious, YNIndicator noScore, int? take = null)
            => DB.Vulnerabilities_GetVulnerabilitites("search", "npm", withdrawn, malicious, YNIndicator.No, noScore, 0, take).Vulnerabilities_Extended.Select(v => v.External_Id).Order().ToArray();

        // With withdrawn, malicious and unscored entries all excluded, only the first one remains.
        // The second has no score, the third is withdrawn and the fourth has a MAL- id.
        Assert.Equal(["GHSA-search-1"], Search(YNIndicator.No, YNIndicator.No, YNIndicator.No));
        Assert.Equal(4, Search(YNIndicator.Yes, YNIndicator.Yes, YNIndicator.Yes).Length);
        // A `take` of 2 caps the four matches at two rows.
        Assert.Equal(2, Search(YNIndicator.Yes, YNIndicator.Yes, YNIndicator.Yes, take: 2).Length);
        // With every filter null, searching the exact external id returns its packages with a
        // display name built from the purl.
        var page = DB.Vulnerabilities_GetVulnerabilitites("GHSA-search-1", null, null, null, null, null, null, null);
        Assert.Equal("left-pad (npm)", Assert.Single(page.VulnerabilityPackages).DisplayName);

        Assert.Contains(DB.Vulnerabilities_GetMaliciousPackages().Vulnerabilities_Extended, v => v.External_Id == "MAL-search-4");
        var (vulnerabilities, malicious, _) = DB.Vulnerabilities_GetVulnerabilitityStatistics();
        // Lower bounds, because other tests add to the same database.
        Assert.True(vulnerabilities >= 3 && malicious >= 1);
    }

    [Fact]
    public void Unknown_vulnerability_for_an_analysis_raises_a_database_error()
    {
        // The database itself rejects the unknown id, and the client surfaces that as a
        // `SqlException`.
        Assert.Throws<Microsoft.Data.SqlClient.SqlException>(() => DB.Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis("missing", "Ann", "x"));
    }
}
