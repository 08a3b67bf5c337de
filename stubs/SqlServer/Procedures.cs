// Stand-in for SQL Server: the procedures that Privobex.TelbeRo.Data.DB calls, run against SQLite
// with the same parameters and result columns as 003_PrivobexTelbeRo/src/Data/Schema.sql.
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public sealed record ResultSet(string[] Columns, List<object?[]> Rows);

public sealed class Procedures
{
    private const string Schema = """
        CREATE TABLE IF NOT EXISTS Configuration (Key_Name TEXT PRIMARY KEY, Value_Text TEXT NOT NULL);
        CREATE TABLE IF NOT EXISTS Events (Event_Id INTEGER PRIMARY KEY, Event_Code TEXT NOT NULL, Feed_Id INTEGER, Detail1_Name TEXT, Detail1_Value TEXT, Detail2_Name TEXT, Detail2_Value TEXT, Detail3_Name TEXT, Detail3_Value TEXT, Detail4_Name TEXT, Detail4_Value TEXT, Event_Date TEXT NOT NULL);
        CREATE TABLE IF NOT EXISTS Executions (Execution_Id INTEGER PRIMARY KEY, ExecutionName_Text TEXT NOT NULL, ExecutionRunState_Code TEXT NOT NULL, ExecutionStatus_Code TEXT NOT NULL, Start_Date TEXT NOT NULL, End_Date TEXT);
        CREATE TABLE IF NOT EXISTS ScopedExecutionLogs (Execution_Id INTEGER NOT NULL, Scope_Sequence INTEGER NOT NULL, Scope_Name TEXT NOT NULL, Parent_Scope_Sequence INTEGER, Start_Date TEXT NOT NULL, End_Date TEXT, HighestLogEntry_Level INTEGER, PRIMARY KEY (Execution_Id, Scope_Sequence));
        CREATE TABLE IF NOT EXISTS ScopedExecutionLogEntries (Execution_Id INTEGER NOT NULL, Scope_Sequence INTEGER NOT NULL, LogEntry_Sequence INTEGER NOT NULL, LogEntry_Level INTEGER NOT NULL, LogEntry_Text TEXT NOT NULL, LogEntry_Date TEXT NOT NULL, PRIMARY KEY (Execution_Id, LogEntry_Sequence));
        CREATE TABLE IF NOT EXISTS Cwes (Cwe_Id INTEGER PRIMARY KEY, Title_Text TEXT NOT NULL);
        CREATE TABLE IF NOT EXISTS Vulnerabilities (Vulnerability_Id INTEGER PRIMARY KEY, UniqueId_Text TEXT NOT NULL UNIQUE, Ecosystem_Name TEXT NOT NULL, Source_Name TEXT NOT NULL, External_Id TEXT NOT NULL, Modified_Date TEXT NOT NULL, Published_Date TEXT, Withdrawn_Date TEXT, Summary_Text TEXT, Details_Text TEXT, CVSSScore_Text TEXT, References_Text TEXT, CveId_Text TEXT, CweNumbers_Csv TEXT, UNIQUE (Source_Name, External_Id));
        CREATE TABLE IF NOT EXISTS VulnerabilityPackages (Vulnerability_Id INTEGER NOT NULL, PUrl_Text TEXT NOT NULL, AffectedVersions_Text TEXT);
        CREATE TABLE IF NOT EXISTS VulnerabilityAnalysis (VulnerabilityAnalysis_Id INTEGER PRIMARY KEY, Vulnerability_Id INTEGER NOT NULL, Author_Text TEXT NOT NULL, Analysis_Text TEXT NOT NULL);
        CREATE VIEW IF NOT EXISTS Vulnerabilities_Extended AS
            SELECT v.*, a.Analysis_Text, a.Author_Text, a.VulnerabilityAnalysis_Id, CASE WHEN a.VulnerabilityAnalysis_Id IS NULL THEN 'N' ELSE 'Y' END AS HasAnalysis_Indicator
            FROM Vulnerabilities v LEFT JOIN VulnerabilityAnalysis a ON a.Vulnerability_Id = v.Vulnerability_Id;
        """;

    private const string Malicious = "External_Id LIKE 'MAL-%'";
    private const string PackagesOfIds = "SELECT * FROM VulnerabilityPackages WHERE Vulnerability_Id IN (SELECT value FROM json_each(@Ids)) ORDER BY Vulnerability_Id, PUrl_Text";

    private readonly SqliteConnection connection;
    private readonly Dictionary<string, Action<Call>> procedures;

    public Procedures(string connectionString)
    {
        this.connection = new SqliteConnection(connectionString);
        this.connection.Open();
        new Call(this.connection, null, []).Execute(Schema);
        this.procedures = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Configuration_GetConfiguration"] = c => c.Query("SELECT Key_Name, Value_Text FROM Configuration ORDER BY Key_Name"),
            ["Configuration_GetOrAddValue"] = c =>
            {
                c.Execute("INSERT OR IGNORE INTO Configuration (Key_Name, Value_Text) VALUES (@Key_Name, @Value_Text)");
                c["Value_Text"] = c.Scalar("SELECT Value_Text FROM Configuration WHERE Key_Name = @Key_Name");
            },
            ["Configuration_GetValue"] = c => c.Query("SELECT Key_Name, Value_Text FROM Configuration WHERE Key_Name = @Key_Name"),
            ["Configuration_SetValue"] = c => c.Execute("INSERT INTO Configuration (Key_Name, Value_Text) VALUES (@Key_Name, @Value_Text) ON CONFLICT (Key_Name) DO UPDATE SET Value_Text = excluded.Value_Text"),
            ["Events_RaiseEvent"] = c => c.Execute("INSERT INTO Events (Event_Code, Feed_Id, Detail1_Name, Detail1_Value, Detail2_Name, Detail2_Value, Detail3_Name, Detail3_Value, Detail4_Name, Detail4_Value, Event_Date) VALUES (@Event_Code, @Feed_Id, @Detail1_Name, @Detail1_Value, @Detail2_Name, @Detail2_Value, @Detail3_Name, @Detail3_Value, @Detail4_Name, @Detail4_Value, @Now)"),
            ["Executions_BeginExecution"] = c => c["Execution_Id"] = c.Scalar("INSERT INTO Executions (ExecutionName_Text, ExecutionRunState_Code, ExecutionStatus_Code, Start_Date) VALUES (@ExecutionName_Text, 'R', 'S', @Now) RETURNING Execution_Id"),
            ["Executions_CompleteExecution"] = c =>
            {
                c.Execute("UPDATE ScopedExecutionLogs SET End_Date = @Now WHERE Execution_Id = @Execution_Id AND End_Date IS NULL");
                c.Execute("""
                    UPDATE Executions SET ExecutionRunState_Code = 'C', End_Date = @Now, ExecutionStatus_Code = COALESCE(@ExecutionStatus_Code,
                        (SELECT CASE WHEN MAX(LogEntry_Level) >= 3 THEN 'E' WHEN MAX(LogEntry_Level) = 2 THEN 'W' ELSE 'S' END FROM ScopedExecutionLogEntries WHERE Execution_Id = @Execution_Id))
                    WHERE Execution_Id = @Execution_Id
                    """);
            },
            ["Executions_CompleteLogScope"] = c => c.Execute("""
                UPDATE ScopedExecutionLogs SET End_Date = COALESCE(@End_Date, @Now), HighestLogEntry_Level = CASE WHEN @SetHighest_Indicator = 'Y' THEN @HighestLogEntry_Level
                    ELSE (SELECT MAX(LogEntry_Level) FROM ScopedExecutionLogEntries e WHERE e.Execution_Id = @Execution_Id AND e.Scope_Sequence = @Scope_Sequence) END
                WHERE Execution_Id = @Execution_Id AND Scope_Sequence = @Scope_Sequence
                """),
            ["Executions_CreateLogScope"] = c => c["Scope_Sequence"] = c.Scalar("""
                INSERT INTO ScopedExecutionLogs (Execution_Id, Scope_Sequence, Scope_Name, Parent_Scope_Sequence, Start_Date)
                SELECT @Execution_Id, COALESCE(NULLIF(@Scope_Sequence, 0), COALESCE(MAX(Scope_Sequence), 0) + 1), @Scope_Name, @Parent_Scope_Sequence, COALESCE(@Start_Date, @Now)
                FROM ScopedExecutionLogs WHERE Execution_Id = @Execution_Id
                RETURNING Scope_Sequence
                """),
            ["Executions_AddLogEntry"] = c => c.Execute(AddLogEntry("COALESCE(NULLIF(@LogEntry_Sequence, 0), COALESCE(MAX(LogEntry_Sequence), 0) + 1)")),
            ["Executions_AddLogEntries"] = c =>
            {
                foreach (var row in c.Table("LogEntries_Table"))
                {
                    (c["LogEntry_Level"], c["LogEntry_Text"], c["LogEntry_Date"]) = (row[1], row[2], row[3]);
                    c.Execute(AddLogEntry("COALESCE(MAX(LogEntry_Sequence), 0) + 1"));
                }
            },
            ["Executions_FailExecutions"] = c => c.Execute("UPDATE Executions SET ExecutionRunState_Code = 'C', ExecutionStatus_Code = 'E', End_Date = @Now WHERE ExecutionRunState_Code = 'R'"),
            ["Executions_GetExecutions"] = c => c.Query("SELECT * FROM Executions ORDER BY Execution_Id DESC"),
            ["Executions_GetLogEntries"] = c =>
            {
                c.Query("SELECT * FROM Executions WHERE Execution_Id = @Execution_Id");
                c.Query("SELECT * FROM ScopedExecutionLogs WHERE Execution_Id = @Execution_Id ORDER BY Scope_Sequence");
                c.Query("SELECT * FROM ScopedExecutionLogEntries WHERE Execution_Id = @Execution_Id ORDER BY LogEntry_Sequence");
            },
            ["HandleError"] = c => { },
            ["Vulnerabilities_CreateOrUpdateCwe"] = c => c.Execute("INSERT INTO Cwes (Cwe_Id, Title_Text) VALUES (@Cwe_Id, @Title_Text) ON CONFLICT (Cwe_Id) DO UPDATE SET Title_Text = excluded.Title_Text"),
            ["Vulnerabilities_CreateOrUpdateVulnerability"] = CreateOrUpdateVulnerability,
            ["Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis"] = c =>
            {
                c["Vulnerability_Id"] = c.Scalar("SELECT Vulnerability_Id FROM Vulnerabilities WHERE UniqueId_Text = @UniqueId_Text")
                    ?? throw new InvalidOperationException("Vulnerability not found.");
                c["VulnerabilityAnalysis_Id"] = c.Scalar("""
                    INSERT INTO VulnerabilityAnalysis (VulnerabilityAnalysis_Id, Vulnerability_Id, Author_Text, Analysis_Text)
                    VALUES (COALESCE(@VulnerabilityAnalysis_Id, (SELECT VulnerabilityAnalysis_Id FROM VulnerabilityAnalysis WHERE Vulnerability_Id = @Vulnerability_Id)), @Vulnerability_Id, @Author_Text, @Analysis_Text)
                    ON CONFLICT (VulnerabilityAnalysis_Id) DO UPDATE SET Author_Text = excluded.Author_Text, Analysis_Text = excluded.Analysis_Text
                    RETURNING VulnerabilityAnalysis_Id
                    """);
            },
            ["Vulnerabilities_GetMaliciousPackages"] = c => c.QueryWithPackages($"SELECT * FROM Vulnerabilities_Extended WHERE {Malicious} ORDER BY Modified_Date DESC"),
            ["Vulnerabilities_GetVulnerabilitites"] = c => c.QueryWithPackages($"""
                SELECT * FROM Vulnerabilities_Extended v
                WHERE (@Search_Text IS NULL OR v.External_Id LIKE '%' || @Search_Text || '%' OR v.CveId_Text LIKE '%' || @Search_Text || '%' OR v.Summary_Text LIKE '%' || @Search_Text || '%'
                        OR EXISTS (SELECT 1 FROM VulnerabilityPackages p WHERE p.Vulnerability_Id = v.Vulnerability_Id AND p.PUrl_Text LIKE '%' || @Search_Text || '%'))
                    AND (@Ecosystem_Name IS NULL OR v.Ecosystem_Name = @Ecosystem_Name)
                    AND (@IncludeWithdrawn_Indicator = 'Y' OR v.Withdrawn_Date IS NULL)
                    AND (@IncludeMaliciousPackages_Indicator = 'Y' OR NOT v.{Malicious})
                    AND (COALESCE(@ShowOnlyPrivobexAnalysis_Indicator, 'N') = 'N' OR v.HasAnalysis_Indicator = 'Y')
                    AND (@IncludeNoScore_Indicator = 'Y' OR v.CVSSScore_Text IS NOT NULL)
                ORDER BY v.Modified_Date DESC, v.Vulnerability_Id DESC
                LIMIT COALESCE(@Take_Count, -1) OFFSET COALESCE(@Skip_Count, 0)
                """),
            ["Vulnerabilities_GetVulnerabilitityStatistics"] = c =>
            {
                c["Vulnerabilites_Count"] = c.Scalar($"SELECT COUNT(*) FROM Vulnerabilities WHERE NOT {Malicious}");
                c["MaliciousPackages_Count"] = c.Scalar($"SELECT COUNT(*) FROM Vulnerabilities WHERE {Malicious}");
                c["PrivobexAnalysis_Count"] = c.Scalar("SELECT COUNT(*) FROM VulnerabilityAnalysis");
            },
            ["Vulnerabilities_GetVulnerability"] = c =>
            {
                c.QueryWithPackages("SELECT * FROM Vulnerabilities_Extended WHERE UniqueId_Text = @UniqueId_Text");
                c.Query("""
                    SELECT c.Cwe_Id, c.Title_Text FROM Cwes c JOIN Vulnerabilities v ON v.UniqueId_Text = @UniqueId_Text
                    WHERE ',' || REPLACE(v.CweNumbers_Csv, ' ', '') || ',' LIKE '%,' || c.Cwe_Id || ',%' ORDER BY c.Cwe_Id
                    """);
            },
            ["Vulnerabilities_GetVulnerabilityAnalysis"] = c => c.Query("SELECT * FROM VulnerabilityAnalysis WHERE VulnerabilityAnalysis_Id = CAST(@VulnerabilityAnalysis_Id AS INTEGER)"),
            ["Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId"] = c => c.Query("SELECT a.* FROM VulnerabilityAnalysis a JOIN Vulnerabilities v ON v.Vulnerability_Id = a.Vulnerability_Id WHERE v.UniqueId_Text = @UniqueId_Text"),
        };
    }

    public List<ResultSet> Execute(string name, IReadOnlyList<RpcParameter> parameters)
    {
        // An unknown name throws InvalidOperationException here, while SQL Server answers a call
        // to a missing procedure with its error 2812.
        if (!this.procedures.TryGetValue(name, out var procedure))
            throw new InvalidOperationException($"Could not find stored procedure '{name}'.");
        lock (this.connection)
        {
            using var transaction = this.connection.BeginTransaction();
            var call = new Call(this.connection, transaction, parameters);
            procedure(call);
            transaction.Commit();
            return call.Results;
        }
    }

    private static string AddLogEntry(string sequence) => $"""
        INSERT INTO ScopedExecutionLogEntries (Execution_Id, Scope_Sequence, LogEntry_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date)
        SELECT @Execution_Id, COALESCE(@Scope_Sequence, 0), {sequence}, @LogEntry_Level, @LogEntry_Text, COALESCE(@LogEntry_Date, @Now)
        FROM ScopedExecutionLogEntries WHERE Execution_Id = @Execution_Id
        """;

    private static void CreateOrUpdateVulnerability(Call c)
    {
        var existing = c.Scalar("SELECT Modified_Date FROM Vulnerabilities WHERE Source_Name = @Source_Name AND External_Id = @External_Id");
        if (existing != null && Equals(existing, c.Scalar("SELECT @Modified_Date")))
        {
            c["ActionTaken_Code"] = "N";
            c["UniqueId_Text"] = c.Scalar("SELECT UniqueId_Text FROM Vulnerabilities WHERE Source_Name = @Source_Name AND External_Id = @External_Id");
            return;
        }
        c["ActionTaken_Code"] = existing == null ? "C" : "U";
        c["Vulnerability_Id"] = c.Scalar("""
            INSERT INTO Vulnerabilities (UniqueId_Text, Ecosystem_Name, Source_Name, External_Id, Modified_Date, Published_Date, Withdrawn_Date, Summary_Text, Details_Text, CVSSScore_Text, References_Text, CveId_Text, CweNumbers_Csv)
            VALUES (lower(hex(randomblob(8))), @Ecosystem_Name, @Source_Name, @External_Id, @Modified_Date, @Published_Date, @Withdrawn_Date, @Summary_Text, @Details_Text, @CVSSScore_Text, @References_Text, @CveId_Text, @CweNumbers_Csv)
            ON CONFLICT (Source_Name, External_Id) DO UPDATE SET Ecosystem_Name = excluded.Ecosystem_Name, Modified_Date = excluded.Modified_Date, Published_Date = excluded.Published_Date,
                Withdrawn_Date = excluded.Withdrawn_Date, Summary_Text = excluded.Summary_Text, Details_Text = excluded.Details_Text, CVSSScore_Text = excluded.CVSSScore_Text,
                References_Text = excluded.References_Text, CveId_Text = excluded.CveId_Text, CweNumbers_Csv = excluded.CweNumbers_Csv
            RETURNING Vulnerability_Id
            """);
        c["UniqueId_Text"] = c.Scalar("SELECT UniqueId_Text FROM Vulnerabilities WHERE Vulnerability_Id = @Vulnerability_Id");
        c.Execute("DELETE FROM VulnerabilityPackages WHERE Vulnerability_Id = @Vulnerability_Id");
        foreach (var row in c.Table("Packages_Table"))
        {
            (c["PUrl_Text"], c["AffectedVersions_Text"]) = (row[0], row[1]);
            c.Execute("INSERT INTO VulnerabilityPackages (Vulnerability_Id, PUrl_Text, AffectedVersions_Text) VALUES (@Vulnerability_Id, @PUrl_Text, @AffectedVersions_Text)");
        }
    }

    private sealed class Call(SqliteConnection connection, SqliteTransaction? transaction, IReadOnlyList<RpcParameter> parameters)
    {
        private readonly Dictionary<string, object?> values = parameters
            .Where(p => p.Value is not List<object?[]>)
            .ToDictionary(p => p.Name.TrimStart('@'), p => p.Value, StringComparer.OrdinalIgnoreCase);

        public List<ResultSet> Results { get; } = [];

        /// <summary>
        /// Reads or sets a value by parameter name; setting an output parameter sends it back.
        /// </summary>
        public object? this[string name]
        {
            get => this.values.GetValueOrDefault(name);
            set
            {
                this.values[name] = value;
                foreach (var parameter in parameters.Where(p => p.IsOutput && string.Equals(p.Name.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase)))
                    parameter.Value = value;
            }
        }

        public IEnumerable<object?[]> Table(string name)
            => parameters.FirstOrDefault(p => p.Name.TrimStart('@') == name)?.Value as List<object?[]> ?? [];

        public void Execute(string sql)
        {
            using var command = this.Command(sql);
            command.ExecuteNonQuery();
        }

        public object? Scalar(string sql)
        {
            using var command = this.Command(sql);
            var value = command.ExecuteScalar();
            return value is DBNull ? null : value;
        }

        public ResultSet Query(string sql)
        {
            using var command = this.Command(sql);
            using var reader = command.ExecuteReader();
            var result = new ResultSet(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray(), []);
            while (reader.Read())
                result.Rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
            this.Results.Add(result);
            return result;
        }

        /// <summary>
        /// Adds the vulnerabilities that the query selects, then their packages as a second set.
        /// </summary>
        public void QueryWithPackages(string sql)
        {
            var vulnerabilities = this.Query(sql);
            int index = Array.IndexOf(vulnerabilities.Columns, "Vulnerability_Id");
            this["Ids"] = System.Text.Json.JsonSerializer.Serialize(vulnerabilities.Rows.Select(r => r[index]));
            this.Query(PackagesOfIds);
        }

        private SqliteCommand Command(string sql)
        {
            var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = sql;
            command.Parameters.AddWithValue("@Now", DateTime.Now);
            foreach (var (name, value) in this.values)
                command.Parameters.AddWithValue("@" + name, value ?? DBNull.Value);
            return command;
        }
    }
}
