/*
 * Exposes a fixed set of database stored procedures as typed C# calls, each in a blocking and a
 * Task-based form. The static DB methods forward every call to the shared Context.Default
 * instance. Each Context method asks the private ArgFactory for an array of GenericDbParameter
 * objects named after the procedure's parameters, then hands the procedure name and that array to
 * an inherited helper: scalar, single row, row stream, non-query or multi-result execute.
 * Procedures with several result sets are read in a fixed order into the Outputs holder classes.
 * Procedures with output parameters are read back by position from the same array after execution,
 * so the array layout built by ArgFactory is the contract both sides share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Privobex.Data;
using TableTypes = Privobex.TelbeRo.Data.TableTypes;

namespace Privobex.TelbeRo.Data;

#nullable enable

/// <summary>
/// Contains methods and properties that access database routines and tables.
/// </summary>
public static class DB
{
  /// <summary>
  /// ToList drains the IEnumerable that the Context method returns before this wrapper returns. The
  /// caller gets a list it can index and enumerate repeatedly, with no reader tied to it.
  /// </summary>
  public static IList<Tables.Configuration> Configuration_GetConfiguration()
    => Context.Default.Configuration_GetConfiguration().ToList();
  /// <summary>
  /// Produces the same IList shape as the blocking version. The IAsyncEnumerable from the Context
  /// is collected by StrongDataReader.ToListAsync into a Task, so awaiting it yields the full
  /// configuration list.
  /// </summary>
  public static Task<IList<Tables.Configuration>> Configuration_GetConfigurationAsync()
    => StrongDataReader.ToListAsync(Context.Default.Configuration_GetConfigurationAsync());
  public static string? Configuration_GetOrAddValue(string? Key_Name, string? Value_Text)
    => Context.Default.Configuration_GetOrAddValue(Key_Name, Value_Text);
  public static Task<string?> Configuration_GetOrAddValueAsync(string? Key_Name, string? Value_Text)
    => Context.Default.Configuration_GetOrAddValueAsync(Key_Name, Value_Text);
  /// <summary>
  /// Returns a whole Tables.Configuration row, not just the text, and the type is nullable. Callers
  /// must handle a null result for a key the procedure does not find.
  /// </summary>
  public static Tables.Configuration? Configuration_GetValue(string? Key_Name)
    => Context.Default.Configuration_GetValue(Key_Name);
  public static Task<Tables.Configuration?> Configuration_GetValueAsync(string? Key_Name)
    => Context.Default.Configuration_GetValueAsync(Key_Name);
  public static void Configuration_SetValue(string? Key_Name, string? Value_Text)
    => Context.Default.Configuration_SetValue(Key_Name, Value_Text);
  public static Task Configuration_SetValueAsync(string? Key_Name, string? Value_Text)
    => Context.Default.Configuration_SetValueAsync(Key_Name, Value_Text);
  /// <summary>
  /// Only Event_Code is needed. The feed id and the four detail name/value pairs default to null
  /// and are forwarded positionally. Named arguments avoid dropping a value into the wrong detail
  /// slot, since all eight detail parameters are plain strings.
  /// </summary>
  public static void Events_RaiseEvent(string? Event_Code, int? Feed_Id = null, string? Detail1_Name = null, string? Detail1_Value = null, string? Detail2_Name = null, string? Detail2_Value = null, string? Detail3_Name = null, string? Detail3_Value = null, string? Detail4_Name = null, string? Detail4_Value = null)
    => Context.Default.Events_RaiseEvent(Event_Code, Feed_Id, Detail1_Name, Detail1_Value, Detail2_Name, Detail2_Value, Detail3_Name, Detail3_Value, Detail4_Name, Detail4_Value);
  public static Task Events_RaiseEventAsync(string? Event_Code, int? Feed_Id = null, string? Detail1_Name = null, string? Detail1_Value = null, string? Detail2_Name = null, string? Detail2_Value = null, string? Detail3_Name = null, string? Detail3_Value = null, string? Detail4_Name = null, string? Detail4_Value = null)
    => Context.Default.Events_RaiseEventAsync(Event_Code, Feed_Id, Detail1_Name, Detail1_Value, Detail2_Name, Detail2_Value, Detail3_Name, Detail3_Value, Detail4_Name, Detail4_Value);
  /// <summary>
  /// The generic type parameter only enforces at compile time that every element implements
  /// IScopedExecutionLogEntry. ArgFactory accepts any non-generic IEnumerable, so this constraint
  /// is the only type check on the rows in the code here.
  /// </summary>
  public static void Executions_AddLogEntries<TScopedExecutionLogEntry>(int? Execution_Id, int? Scope_Sequence, IEnumerable<TScopedExecutionLogEntry> LogEntries_Table, int? Start_Sequence)
    where TScopedExecutionLogEntry : TableTypes.IScopedExecutionLogEntry
    => Context.Default.Executions_AddLogEntries(Execution_Id, Scope_Sequence, LogEntries_Table, Start_Sequence);
  public static Task Executions_AddLogEntriesAsync<TScopedExecutionLogEntry>(int? Execution_Id, int? Scope_Sequence, IEnumerable<TScopedExecutionLogEntry> LogEntries_Table, int? Start_Sequence)
    where TScopedExecutionLogEntry : TableTypes.IScopedExecutionLogEntry
    => Context.Default.Executions_AddLogEntriesAsync(Execution_Id, Scope_Sequence, LogEntries_Table, Start_Sequence);
  /// <summary>
  /// Writes one entry with its own level, text and date. For many entries at once,
  /// Executions_AddLogEntries sends them as a single table parameter in one procedure call.
  /// </summary>
  public static void Executions_AddLogEntry(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, string? LogEntry_Text, DateTime? LogEntry_Date, int? LogEntry_Sequence = null)
    => Context.Default.Executions_AddLogEntry(Execution_Id, Scope_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date, LogEntry_Sequence);
  public static Task Executions_AddLogEntryAsync(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, string? LogEntry_Text, DateTime? LogEntry_Date, int? LogEntry_Sequence = null)
    => Context.Default.Executions_AddLogEntryAsync(Execution_Id, Scope_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date, LogEntry_Sequence);
  public static int? Executions_BeginExecution(string? ExecutionName_Text, int? Execution_Id = null)
    => Context.Default.Executions_BeginExecution(ExecutionName_Text, Execution_Id);
  public static Task<int?> Executions_BeginExecutionAsync(string? ExecutionName_Text, int? Execution_Id = null)
    => Context.Default.Executions_BeginExecutionAsync(ExecutionName_Text, Execution_Id);
  /// <summary>
  /// Leaving ExecutionStatus_Code null takes the default path. Per the Context docs, supplying a
  /// code marks the execution as failed instead of complete.
  /// </summary>
  public static void Executions_CompleteExecution(int? Execution_Id, string? ExecutionStatus_Code = null)
    => Context.Default.Executions_CompleteExecution(Execution_Id, ExecutionStatus_Code);
  public static Task Executions_CompleteExecutionAsync(int? Execution_Id, string? ExecutionStatus_Code = null)
    => Context.Default.Executions_CompleteExecutionAsync(Execution_Id, ExecutionStatus_Code);
  /// <summary>
  /// HighestLogEntry_Level and SetHighest_Indicator are optional and default to null. Execution_Id
  /// plus Scope_Sequence together identify the scope being closed.
  /// </summary>
  public static void Executions_CompleteLogScope(int? Execution_Id, int? Scope_Sequence, DateTime? End_Date, int? HighestLogEntry_Level = null, YNIndicator? SetHighest_Indicator = null)
    => Context.Default.Executions_CompleteLogScope(Execution_Id, Scope_Sequence, End_Date, HighestLogEntry_Level, SetHighest_Indicator);
  public static Task Executions_CompleteLogScopeAsync(int? Execution_Id, int? Scope_Sequence, DateTime? End_Date, int? HighestLogEntry_Level = null, YNIndicator? SetHighest_Indicator = null)
    => Context.Default.Executions_CompleteLogScopeAsync(Execution_Id, Scope_Sequence, End_Date, HighestLogEntry_Level, SetHighest_Indicator);
  public static int? Executions_CreateLogScope(int? Execution_Id, string? Scope_Name, int? Parent_Scope_Sequence, DateTime? Start_Date, int? Scope_Sequence = null)
    => Context.Default.Executions_CreateLogScope(Execution_Id, Scope_Name, Parent_Scope_Sequence, Start_Date, Scope_Sequence);
  public static Task<int?> Executions_CreateLogScopeAsync(int? Execution_Id, string? Scope_Name, int? Parent_Scope_Sequence, DateTime? Start_Date, int? Scope_Sequence = null)
    => Context.Default.Executions_CreateLogScopeAsync(Execution_Id, Scope_Name, Parent_Scope_Sequence, Start_Date, Scope_Sequence);
  public static void Executions_FailExecutions()
    => Context.Default.Executions_FailExecutions();
  public static Task Executions_FailExecutionsAsync()
    => Context.Default.Executions_FailExecutionsAsync();
  /// <summary>
  /// Like the configuration list, the executions stream is fully read with ToList before return.
  /// Large result sets are therefore held in memory in one list.
  /// </summary>
  public static IList<Tables.Executions> Executions_GetExecutions()
    => Context.Default.Executions_GetExecutions().ToList();
  public static Task<IList<Tables.Executions>> Executions_GetExecutionsAsync()
    => StrongDataReader.ToListAsync(Context.Default.Executions_GetExecutionsAsync());
  /// <summary>
  /// Returns one object carrying three result sets. Unpack it as var (execution, scopes, entries).
  /// Expect execution to be null when the first result set has no row for the id.
  /// </summary>
  public static Outputs.Executions_GetLogEntries Executions_GetLogEntries(int? Execution_Id)
    => Context.Default.Executions_GetLogEntries(Execution_Id);
  public static Task<Outputs.Executions_GetLogEntries> Executions_GetLogEntriesAsync(int? Execution_Id)
    => Context.Default.Executions_GetLogEntriesAsync(Execution_Id);
  public static void HandleError()
    => Context.Default.HandleError();
  public static Task HandleErrorAsync()
    => Context.Default.HandleErrorAsync();
  public static void Vulnerabilities_CreateOrUpdateCwe(int? Cwe_Id, string? Title_Text)
    => Context.Default.Vulnerabilities_CreateOrUpdateCwe(Cwe_Id, Title_Text);
  public static Task Vulnerabilities_CreateOrUpdateCweAsync(int? Cwe_Id, string? Title_Text)
    => Context.Default.Vulnerabilities_CreateOrUpdateCweAsync(Cwe_Id, Title_Text);
  /// <summary>
  /// UniqueId_Text and ActionTaken_Code appear both as arguments and in the returned tuple. The
  /// passed values are sent on InputOutput parameters, and the tuple holds what Context reads back
  /// from those same two parameters after the call.
  /// </summary>
  public static (string? UniqueId_Text, string? ActionTaken_Code) Vulnerabilities_CreateOrUpdateVulnerability<TVulnPackageEntry>(string? Ecosystem_Name, string? Source_Name, string? External_Id, DateTime? Modified_Date, DateTime? Published_Date, DateTime? Withdrawn_Date, string? Summary_Text, string? Details_Text, string? CVSSScore_Text, string? References_Text, string? CveId_Text, string? CweNumbers_Csv, IEnumerable<TVulnPackageEntry> Packages_Table, string? UniqueId_Text, string? ActionTaken_Code)
    where TVulnPackageEntry : TableTypes.IVulnPackageEntry
    => Context.Default.Vulnerabilities_CreateOrUpdateVulnerability(Ecosystem_Name, Source_Name, External_Id, Modified_Date, Published_Date, Withdrawn_Date, Summary_Text, Details_Text, CVSSScore_Text, References_Text, CveId_Text, CweNumbers_Csv, Packages_Table, UniqueId_Text, ActionTaken_Code);
  public static Task<(string? UniqueId_Text, string? ActionTaken_Code)> Vulnerabilities_CreateOrUpdateVulnerabilityAsync<TVulnPackageEntry>(string? Ecosystem_Name, string? Source_Name, string? External_Id, DateTime? Modified_Date, DateTime? Published_Date, DateTime? Withdrawn_Date, string? Summary_Text, string? Details_Text, string? CVSSScore_Text, string? References_Text, string? CveId_Text, string? CweNumbers_Csv, IEnumerable<TVulnPackageEntry> Packages_Table, string? UniqueId_Text, string? ActionTaken_Code)
    where TVulnPackageEntry : TableTypes.IVulnPackageEntry
    => Context.Default.Vulnerabilities_CreateOrUpdateVulnerabilityAsync(Ecosystem_Name, Source_Name, External_Id, Modified_Date, Published_Date, Withdrawn_Date, Summary_Text, Details_Text, CVSSScore_Text, References_Text, CveId_Text, CweNumbers_Csv, Packages_Table, UniqueId_Text, ActionTaken_Code);
  public static int? Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(string? UniqueId_Text, string? Author_Text, string? Analysis_Text, int? VulnerabilityAnalysis_Id = null)
    => Context.Default.Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(UniqueId_Text, Author_Text, Analysis_Text, VulnerabilityAnalysis_Id);
  public static Task<int?> Vulnerabilities_CreateOrUpdateVulnerabilityAnalysisAsync(string? UniqueId_Text, string? Author_Text, string? Analysis_Text, int? VulnerabilityAnalysis_Id = null)
    => Context.Default.Vulnerabilities_CreateOrUpdateVulnerabilityAnalysisAsync(UniqueId_Text, Author_Text, Analysis_Text, VulnerabilityAnalysis_Id);
  /// <summary>
  /// Takes no filter and returns both the vulnerability rows and their package rows in one Outputs
  /// object. Callers match packages to vulnerabilities themselves.
  /// </summary>
  public static Outputs.Vulnerabilities_GetMaliciousPackages Vulnerabilities_GetMaliciousPackages()
    => Context.Default.Vulnerabilities_GetMaliciousPackages();
  public static Task<Outputs.Vulnerabilities_GetMaliciousPackages> Vulnerabilities_GetMaliciousPackagesAsync()
    => Context.Default.Vulnerabilities_GetMaliciousPackagesAsync();
  /// <summary>
  /// No filtering or paging happens in C#. Every argument, including Skip_Count and Take_Count, is
  /// forwarded unchanged, and null arguments are handed to GenericDbParameter as null.
  /// </summary>
  public static Outputs.Vulnerabilities_GetVulnerabilitites Vulnerabilities_GetVulnerabilitites(string? Search_Text = null, string? Ecosystem_Name = null, YNIndicator? IncludeWithdrawn_Indicator = null, YNIndicator? IncludeMaliciousPackages_Indicator = null, YNIndicator? ShowOnlyPrivobexAnalysis_Indicator = null, YNIndicator? IncludeNoScore_Indicator = null, int? Skip_Count = null, int? Take_Count = null)
    => Context.Default.Vulnerabilities_GetVulnerabilitites(Search_Text, Ecosystem_Name, IncludeWithdrawn_Indicator, IncludeMaliciousPackages_Indicator, ShowOnlyPrivobexAnalysis_Indicator, IncludeNoScore_Indicator, Skip_Count, Take_Count);
  public static Task<Outputs.Vulnerabilities_GetVulnerabilitites> Vulnerabilities_GetVulnerabilititesAsync(string? Search_Text = null, string? Ecosystem_Name = null, YNIndicator? IncludeWithdrawn_Indicator = null, YNIndicator? IncludeMaliciousPackages_Indicator = null, YNIndicator? ShowOnlyPrivobexAnalysis_Indicator = null, YNIndicator? IncludeNoScore_Indicator = null, int? Skip_Count = null, int? Take_Count = null)
    => Context.Default.Vulnerabilities_GetVulnerabilititesAsync(Search_Text, Ecosystem_Name, IncludeWithdrawn_Indicator, IncludeMaliciousPackages_Indicator, ShowOnlyPrivobexAnalysis_Indicator, IncludeNoScore_Indicator, Skip_Count, Take_Count);
  /// <summary>
  /// The three counts are passed as initial values on InputOutput parameters. The tuple is built
  /// from those same parameter slots after the procedure runs, in the order vulnerabilities,
  /// malicious packages, analysis.
  /// </summary>
  public static (int? Vulnerabilites_Count, int? MaliciousPackages_Count, int? PrivobexAnalysis_Count) Vulnerabilities_GetVulnerabilitityStatistics(int? Vulnerabilites_Count = null, int? MaliciousPackages_Count = null, int? PrivobexAnalysis_Count = null)
    => Context.Default.Vulnerabilities_GetVulnerabilitityStatistics(Vulnerabilites_Count, MaliciousPackages_Count, PrivobexAnalysis_Count);
  public static Task<(int? Vulnerabilites_Count, int? MaliciousPackages_Count, int? PrivobexAnalysis_Count)> Vulnerabilities_GetVulnerabilitityStatisticsAsync(int? Vulnerabilites_Count = null, int? MaliciousPackages_Count = null, int? PrivobexAnalysis_Count = null)
    => Context.Default.Vulnerabilities_GetVulnerabilitityStatisticsAsync(Vulnerabilites_Count, MaliciousPackages_Count, PrivobexAnalysis_Count);
  /// <summary>
  /// The result holds at most one vulnerability row. Vulnerabilities_Extended is null when nothing
  /// matches UniqueId_Text, while the package and Cwe lists are always assigned objects.
  /// </summary>
  public static Outputs.Vulnerabilities_GetVulnerability Vulnerabilities_GetVulnerability(string? UniqueId_Text)
    => Context.Default.Vulnerabilities_GetVulnerability(UniqueId_Text);
  public static Task<Outputs.Vulnerabilities_GetVulnerability> Vulnerabilities_GetVulnerabilityAsync(string? UniqueId_Text)
    => Context.Default.Vulnerabilities_GetVulnerabilityAsync(UniqueId_Text);
  /// <summary>
  /// This lookup takes the analysis id as a string, unlike the int? returned by
  /// Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis. A numeric id such as 42 must be passed as
  /// "42".
  /// </summary>
  public static Tables.VulnerabilityAnalysis? Vulnerabilities_GetVulnerabilityAnalysis(string? VulnerabilityAnalysis_Id)
    => Context.Default.Vulnerabilities_GetVulnerabilityAnalysis(VulnerabilityAnalysis_Id);
  public static Task<Tables.VulnerabilityAnalysis?> Vulnerabilities_GetVulnerabilityAnalysisAsync(string? VulnerabilityAnalysis_Id)
    => Context.Default.Vulnerabilities_GetVulnerabilityAnalysisAsync(VulnerabilityAnalysis_Id);
  /// <summary>
  /// Looks up the analysis through the vulnerability's UniqueId_Text rather than the analysis id.
  /// The nullable return covers a vulnerability that has no analysis row.
  /// </summary>
  public static Tables.VulnerabilityAnalysis? Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId(string? UniqueId_Text)
    => Context.Default.Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId(UniqueId_Text);
  public static Task<Tables.VulnerabilityAnalysis?> Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityIdAsync(string? UniqueId_Text)
    => Context.Default.Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityIdAsync(UniqueId_Text);

  /// <summary>
  /// Provides database access through an explicitly declared connection.
  /// </summary>
  public sealed class Context : Privobex.TelbeRo.Data.TelbeRoDatabaseContext
  {
    /// <summary>
    /// Selects the configuration for the service.
    /// </summary>
    public IEnumerable<Tables.Configuration> Configuration_GetConfiguration()
    {
      // The procedure has no parameters, so ArgFactory returns the cached empty array.
      // EnumerateTable maps each returned row onto Tables.Configuration.
      GenericDbParameter[] args = ArgFactory.Configuration_GetConfiguration();
      return EnumerateTable<Tables.Configuration>("Configuration_GetConfiguration", args);
    }

    /// <summary>
    /// Selects the configuration for the service.
    /// </summary>
    public IAsyncEnumerable<Tables.Configuration> Configuration_GetConfigurationAsync()
    {
      // Builds the same empty argument list as the blocking version. The stream is returned
      // unread, so rows are fetched as the caller enumerates it asynchronously.
      GenericDbParameter[] args = ArgFactory.Configuration_GetConfiguration();
      return EnumerateTableAsync<Tables.Configuration>("Configuration_GetConfiguration", args);
    }

    /// <summary>
    /// Returns the value of a configuration item given its name, or adds it to the table if it does not already exist.
    /// </summary>
    public string? Configuration_GetOrAddValue(string? Key_Name, string? Value_Text)
    {
      GenericDbParameter[] args = ArgFactory.Configuration_GetOrAddValue(Key_Name, Value_Text);
      // The 1 passed to ExecuteScalar equals the index of @Value_Text, the only InputOutput entry
      // in the array ArgFactory builds. If parameters are added or reordered, that index must
      // change with them.
      return ExecuteScalar<string?>("Configuration_GetOrAddValue", args, 1);
    }

    /// <summary>
    /// Returns the value of a configuration item given its name, or adds it to the table if it does not already exist.
    /// </summary>
    public Task<string?> Configuration_GetOrAddValueAsync(string? Key_Name, string? Value_Text)
    {
      GenericDbParameter[] args = ArgFactory.Configuration_GetOrAddValue(Key_Name, Value_Text);
      // Same index 1 as the blocking version. The Task comes straight from ExecuteScalarAsync
      // without an await here, so the argument array is built before the call starts.
      return ExecuteScalarAsync<string?>("Configuration_GetOrAddValue", args, 1);
    }

    /// <summary>
    /// Returns the value of a configuration item given its name.
    /// </summary>
    public Tables.Configuration? Configuration_GetValue(string? Key_Name)
    {
      GenericDbParameter[] args = ArgFactory.Configuration_GetValue(Key_Name);
      // ExecuteRow yields a single Tables.Configuration or null. Only the key is sent, so nothing
      // is written and no output slot is read.
      return ExecuteRow<Tables.Configuration>("Configuration_GetValue", args);
    }

    /// <summary>
    /// Returns the value of a configuration item given its name.
    /// </summary>
    public Task<Tables.Configuration?> Configuration_GetValueAsync(string? Key_Name)
    {
      GenericDbParameter[] args = ArgFactory.Configuration_GetValue(Key_Name);
      return ExecuteRowAsync<Tables.Configuration>("Configuration_GetValue", args);
    }

    /// <summary>
    /// Sets the value of a configuration item given its name, or adds it to the table if it does not already exist.
    /// </summary>
    public void Configuration_SetValue(string? Key_Name, string? Value_Text)
    {
      GenericDbParameter[] args = ArgFactory.Configuration_SetValue(Key_Name, Value_Text);
      // Sends the same two parameters as GetOrAddValue, but @Value_Text is Input-only here. No
      // value comes back, and the method uses ExecuteNonQuery with no return.
      ExecuteNonQuery("Configuration_SetValue", args);
    }

    /// <summary>
    /// Sets the value of a configuration item given its name, or adds it to the table if it does not already exist.
    /// </summary>
    public Task Configuration_SetValueAsync(string? Key_Name, string? Value_Text)
    {
      GenericDbParameter[] args = ArgFactory.Configuration_SetValue(Key_Name, Value_Text);
      return ExecuteNonQueryAsync("Configuration_SetValue", args);
    }

    /// <summary>
    /// Adds an event to the database.
    /// </summary>
    public void Events_RaiseEvent(string? Event_Code, int? Feed_Id = null, string? Detail1_Name = null, string? Detail1_Value = null, string? Detail2_Name = null, string? Detail2_Value = null, string? Detail3_Name = null, string? Detail3_Value = null, string? Detail4_Name = null, string? Detail4_Value = null)
    {
      GenericDbParameter[] args = ArgFactory.Events_RaiseEvent(Event_Code, Feed_Id, Detail1_Name, Detail1_Value, Detail2_Name, Detail2_Value, Detail3_Name, Detail3_Value, Detail4_Name, Detail4_Value);
      // All ten values go out as input parameters and nothing is read back. Failures inside the
      // procedure surface only as exceptions from ExecuteNonQuery, if the base class raises them.
      ExecuteNonQuery("Events_RaiseEvent", args);
    }

    /// <summary>
    /// Adds an event to the database.
    /// </summary>
    public Task Events_RaiseEventAsync(string? Event_Code, int? Feed_Id = null, string? Detail1_Name = null, string? Detail1_Value = null, string? Detail2_Name = null, string? Detail2_Value = null, string? Detail3_Name = null, string? Detail3_Value = null, string? Detail4_Name = null, string? Detail4_Value = null)
    {
      GenericDbParameter[] args = ArgFactory.Events_RaiseEvent(Event_Code, Feed_Id, Detail1_Name, Detail1_Value, Detail2_Name, Detail2_Value, Detail3_Name, Detail3_Value, Detail4_Name, Detail4_Value);
      return ExecuteNonQueryAsync("Events_RaiseEvent", args);
    }

    /// <summary>
    /// Adds executino log entries to the database.  Either the Execution_Id or LogScope_Id must be specified but not both.
    /// </summary>
    /// <param name="Execution_Id">when specified, the log entries will be associated with the execution as a whole.</param>
    /// <param name="Scope_Sequence">an optional scope</param>
    /// <param name="LogEntries_Table">List of log entries to add</param>
    /// <param name="Start_Sequence">IGNORED: sequence number for the <paramref name="LogEntries_Table"/>, it is recommended you omit this parameter and call this sproc in sequence.</param>
    public void Executions_AddLogEntries<TScopedExecutionLogEntry>(int? Execution_Id, int? Scope_Sequence, IEnumerable<TScopedExecutionLogEntry> LogEntries_Table, int? Start_Sequence)
      where TScopedExecutionLogEntry : TableTypes.IScopedExecutionLogEntry
    {
      GenericDbParameter[] args = ArgFactory.Executions_AddLogEntries(Execution_Id, Scope_Sequence, LogEntries_Table, Start_Sequence);
      // All entries go to the database in one procedure call, as the table parameter built from
      // LogEntries_Table. Start_Sequence is still sent as its own Int32 input.
      ExecuteNonQuery("Executions_AddLogEntries", args);
    }

    /// <summary>
    /// Adds executino log entries to the database.  Either the Execution_Id or LogScope_Id must be specified but not both.
    /// </summary>
    /// <param name="Execution_Id">when specified, the log entries will be associated with the execution as a whole.</param>
    /// <param name="Scope_Sequence">an optional scope</param>
    /// <param name="LogEntries_Table">List of log entries to add</param>
    /// <param name="Start_Sequence">IGNORED: sequence number for the <paramref name="LogEntries_Table"/>, it is recommended you omit this parameter and call this sproc in sequence.</param>
    public Task Executions_AddLogEntriesAsync<TScopedExecutionLogEntry>(int? Execution_Id, int? Scope_Sequence, IEnumerable<TScopedExecutionLogEntry> LogEntries_Table, int? Start_Sequence)
      where TScopedExecutionLogEntry : TableTypes.IScopedExecutionLogEntry
    {
      GenericDbParameter[] args = ArgFactory.Executions_AddLogEntries(Execution_Id, Scope_Sequence, LogEntries_Table, Start_Sequence);
      // The async form builds the identical four-entry array. The rows are held in the
      // GenericDbParameter until ExecuteNonQueryAsync runs, so the caller should not change a
      // mutable source collection before the Task completes.
      return ExecuteNonQueryAsync("Executions_AddLogEntries", args);
    }

    /// <summary>
    /// Adds a log entry to the database.  Either the Execution_Id or LogScope_Id must be specified but not both.
    /// </summary>
    /// <param name="Execution_Id">when specified, the log entry will be associated with the execution as a whole.</param>
    /// <param name="Scope_Sequence">optional scope</param>
    /// <param name="LogEntry_Sequence">unique identifier for a log entry, if omitted or 0 a new sequence will be assigned</param>
    public void Executions_AddLogEntry(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, string? LogEntry_Text, DateTime? LogEntry_Date, int? LogEntry_Sequence = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_AddLogEntry(Execution_Id, Scope_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date, LogEntry_Sequence);
      // A single entry is sent as six scalar parameters rather than a table. LogEntry_Sequence
      // defaults to null, which the method docs treat as a request for a new sequence.
      ExecuteNonQuery("Executions_AddLogEntry", args);
    }

    /// <summary>
    /// Adds a log entry to the database.  Either the Execution_Id or LogScope_Id must be specified but not both.
    /// </summary>
    /// <param name="Execution_Id">when specified, the log entry will be associated with the execution as a whole.</param>
    /// <param name="Scope_Sequence">optional scope</param>
    /// <param name="LogEntry_Sequence">unique identifier for a log entry, if omitted or 0 a new sequence will be assigned</param>
    public Task Executions_AddLogEntryAsync(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, string? LogEntry_Text, DateTime? LogEntry_Date, int? LogEntry_Sequence = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_AddLogEntry(Execution_Id, Scope_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date, LogEntry_Sequence);
      return ExecuteNonQueryAsync("Executions_AddLogEntry", args);
    }

    /// <summary>
    /// Begins an execution with the specified names.
    /// </summary>
    /// <param name="ExecutionName_Text">value to identify the execution in the database</param>
    /// <param name="Execution_Id">unique identifier assigned to the execution</param>
    public int? Executions_BeginExecution(string? ExecutionName_Text, int? Execution_Id = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_BeginExecution(ExecutionName_Text, Execution_Id);
      // Index 1 is @Execution_Id, the InputOutput slot. ExecuteScalar returns the id that ends up
      // there, so a null passed in comes back as the id the procedure assigns.
      return ExecuteScalar<int?>("Executions_BeginExecution", args, 1);
    }

    /// <summary>
    /// Begins an execution with the specified names.
    /// </summary>
    /// <param name="ExecutionName_Text">value to identify the execution in the database</param>
    /// <param name="Execution_Id">unique identifier assigned to the execution</param>
    public Task<int?> Executions_BeginExecutionAsync(string? ExecutionName_Text, int? Execution_Id = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_BeginExecution(ExecutionName_Text, Execution_Id);
      return ExecuteScalarAsync<int?>("Executions_BeginExecution", args, 1);
    }

    /// <summary>
    /// Marks an execution as complete or if <paramref name="ExecutionStatus_Code"/> is specified as a failure.
    /// </summary>
    /// <param name="Execution_Id">identity of the execution, will mark all child log scopes as complete</param>
    public void Executions_CompleteExecution(int? Execution_Id, string? ExecutionStatus_Code = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_CompleteExecution(Execution_Id, ExecutionStatus_Code);
      // Two input-only parameters. ExecutionStatus_Code is a fixed-length ANSI string, so a code
      // longer than the procedure's column would be rejected or cut by the provider.
      ExecuteNonQuery("Executions_CompleteExecution", args);
    }

    /// <summary>
    /// Marks an execution as complete or if <paramref name="ExecutionStatus_Code"/> is specified as a failure.
    /// </summary>
    /// <param name="Execution_Id">identity of the execution, will mark all child log scopes as complete</param>
    public Task Executions_CompleteExecutionAsync(int? Execution_Id, string? ExecutionStatus_Code = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_CompleteExecution(Execution_Id, ExecutionStatus_Code);
      return ExecuteNonQueryAsync("Executions_CompleteExecution", args);
    }

    /// <summary>
    /// Marks an log scope as complete.
    /// </summary>
    /// <param name="Scope_Sequence">identity of the scope, within the execution identified by <paramref name="Execution_Id"/></param>
    /// <param name="End_Date">timestamp of complete</param>
    public void Executions_CompleteLogScope(int? Execution_Id, int? Scope_Sequence, DateTime? End_Date, int? HighestLogEntry_Level = null, YNIndicator? SetHighest_Indicator = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_CompleteLogScope(Execution_Id, Scope_Sequence, End_Date, HighestLogEntry_Level, SetHighest_Indicator);
      // Closes one scope, identified by the pair Execution_Id and Scope_Sequence.
      // HighestLogEntry_Level and SetHighest_Indicator go along unchanged and nothing is read
      // back.
      ExecuteNonQuery("Executions_CompleteLogScope", args);
    }

    /// <summary>
    /// Marks an log scope as complete.
    /// </summary>
    /// <param name="Scope_Sequence">identity of the scope, within the execution identified by <paramref name="Execution_Id"/></param>
    /// <param name="End_Date">timestamp of complete</param>
    public Task Executions_CompleteLogScopeAsync(int? Execution_Id, int? Scope_Sequence, DateTime? End_Date, int? HighestLogEntry_Level = null, YNIndicator? SetHighest_Indicator = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_CompleteLogScope(Execution_Id, Scope_Sequence, End_Date, HighestLogEntry_Level, SetHighest_Indicator);
      return ExecuteNonQueryAsync("Executions_CompleteLogScope", args);
    }

    /// <summary>
    /// Creates a new log scope within the specified execution.
    /// </summary>
    /// <param name="Execution_Id">identity of the execution</param>
    /// <param name="Parent_Scope_Sequence">OPTIONAL: parent scope</param>
    /// <param name="Start_Date">Start timestamp, if omitted the current time will be used</param>
    /// <param name="Scope_Sequence">scope sequence number within the execution, optional, if omitted (or 0) a new sequence will be assigned</param>
    public int? Executions_CreateLogScope(int? Execution_Id, string? Scope_Name, int? Parent_Scope_Sequence, DateTime? Start_Date, int? Scope_Sequence = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_CreateLogScope(Execution_Id, Scope_Name, Parent_Scope_Sequence, Start_Date, Scope_Sequence);
      // Index 4 is the last entry, the InputOutput @Scope_Sequence. ExecuteScalar returns the
      // sequence that slot holds after the procedure, which is the number later calls use to name
      // this scope.
      return ExecuteScalar<int?>("Executions_CreateLogScope", args, 4);
    }

    /// <summary>
    /// Creates a new log scope within the specified execution.
    /// </summary>
    /// <param name="Execution_Id">identity of the execution</param>
    /// <param name="Parent_Scope_Sequence">OPTIONAL: parent scope</param>
    /// <param name="Start_Date">Start timestamp, if omitted the current time will be used</param>
    /// <param name="Scope_Sequence">scope sequence number within the execution, optional, if omitted (or 0) a new sequence will be assigned</param>
    public Task<int?> Executions_CreateLogScopeAsync(int? Execution_Id, string? Scope_Name, int? Parent_Scope_Sequence, DateTime? Start_Date, int? Scope_Sequence = null)
    {
      GenericDbParameter[] args = ArgFactory.Executions_CreateLogScope(Execution_Id, Scope_Name, Parent_Scope_Sequence, Start_Date, Scope_Sequence);
      // Uses the same index 4 as the blocking version. Both versions share
      // ArgFactory.Executions_CreateLogScope, so the index only has to be kept in step with one
      // array layout.
      return ExecuteScalarAsync<int?>("Executions_CreateLogScope", args, 4);
    }

    /// <summary>
    /// Marks any Queued or Running executions and log scopes as failed.
    /// </summary>
    public void Executions_FailExecutions()
    {
      GenericDbParameter[] args = ArgFactory.Executions_FailExecutions();
      // Takes no id and no parameters, so it acts on whatever rows the procedure selects. Callers
      // should not expect it to target a single execution.
      ExecuteNonQuery("Executions_FailExecutions", args);
    }

    /// <summary>
    /// Marks any Queued or Running executions and log scopes as failed.
    /// </summary>
    public Task Executions_FailExecutionsAsync()
    {
      GenericDbParameter[] args = ArgFactory.Executions_FailExecutions();
      return ExecuteNonQueryAsync("Executions_FailExecutions", args);
    }

    /// <summary>
    /// Returns a list of executions.
    /// </summary>
    public IEnumerable<Tables.Executions> Executions_GetExecutions()
    {
      GenericDbParameter[] args = ArgFactory.Executions_GetExecutions();
      // Returns the row stream for Tables.Executions as handed back by EnumerateTable. The static
      // DB wrapper is the layer that turns it into a list.
      return EnumerateTable<Tables.Executions>("Executions_GetExecutions", args);
    }

    /// <summary>
    /// Returns a list of executions.
    /// </summary>
    public IAsyncEnumerable<Tables.Executions> Executions_GetExecutionsAsync()
    {
      GenericDbParameter[] args = ArgFactory.Executions_GetExecutions();
      return EnumerateTableAsync<Tables.Executions>("Executions_GetExecutions", args);
    }

    /// <summary>
    /// Returns a list of log entries.  Note this returns multiple results: (1) [Tables.Executions] containing the execution details, (2) [dbo.ScopedExecutionLogs_vw] containing log scopes, and (3) [dbo.ScopedExecutionLogEntries_vw] containing log entries.
    /// </summary>
    /// <param name="Execution_Id">identity of the execution to return log entries for</param>
    public Outputs.Executions_GetLogEntries Executions_GetLogEntries(int? Execution_Id)
    {
      // The only input is the execution id. The three outputs come back as result sets, not as
      // parameters.
      GenericDbParameter[] args = ArgFactory.Executions_GetLogEntries(Execution_Id);
      // The using declaration disposes ____result when the method exits, which is after the object
      // initializer below has run. All three reads therefore happen while the result is open, and
      // the lists they return must be complete before disposal.
      using var ____result = Execute("Executions_GetLogEntries", args);
      // The reads run in result-set order, first to last, against the same ____result. Reordering
      // them would map rows to the wrong table type. FirstOrDefault turns an empty first set into
      // a null Executions property.
      return new Outputs.Executions_GetLogEntries()
      {
        Executions = ReadAndAdvance<Tables.Executions>(____result).FirstOrDefault(),
        ScopedExecutionLogs = ReadAndAdvance<Tables.ScopedExecutionLogs>(____result),
        ScopedExecutionLogEntries = ReadAndAdvance<Tables.ScopedExecutionLogEntries>(____result),
      };
    }

    /// <summary>
    /// Returns a list of log entries.  Note this returns multiple results: (1) [Tables.Executions] containing the execution details, (2) [dbo.ScopedExecutionLogs_vw] containing log scopes, and (3) [dbo.ScopedExecutionLogEntries_vw] containing log entries.
    /// </summary>
    /// <param name="Execution_Id">identity of the execution to return log entries for</param>
    public async Task<Outputs.Executions_GetLogEntries> Executions_GetLogEntriesAsync(int? Execution_Id)
    {
      GenericDbParameter[] args = ArgFactory.Executions_GetLogEntries(Execution_Id);
      // The async variant awaits ExecuteAsync before reading. ConfigureAwait(false) keeps the
      // continuation off any captured synchronization context.
      using var ____result = await ExecuteAsync("Executions_GetLogEntries", args).ConfigureAwait(false);
      // Each ReadAndAdvanceAsync is awaited in sequence inside the initializer, so the three
      // result sets are consumed in the same fixed order as the blocking version. The parentheses
      // around the first await let FirstOrDefault apply to the awaited list.
      return new Outputs.Executions_GetLogEntries()
      {
        Executions = (await ReadAndAdvanceAsync<Tables.Executions>(____result).ConfigureAwait(false)).FirstOrDefault(),
        ScopedExecutionLogs = await ReadAndAdvanceAsync<Tables.ScopedExecutionLogs>(____result).ConfigureAwait(false),
        ScopedExecutionLogEntries = await ReadAndAdvanceAsync<Tables.ScopedExecutionLogEntries>(____result).ConfigureAwait(false),
      };
    }

    /// <summary>
    /// Handles and re-throws any errors.
    /// </summary>
    public void HandleError()
    {
      GenericDbParameter[] args = ArgFactory.HandleError();
      // Sends no parameters and reads nothing back. Per its summary the procedure re-throws, so
      // any error it raises surfaces as an exception from ExecuteNonQuery.
      ExecuteNonQuery("HandleError", args);
    }

    /// <summary>
    /// Handles and re-throws any errors.
    /// </summary>
    public Task HandleErrorAsync()
    {
      GenericDbParameter[] args = ArgFactory.HandleError();
      return ExecuteNonQueryAsync("HandleError", args);
    }

    /// <summary>
    /// Updates or adds a CWE item for a TV
    /// </summary>
    public void Vulnerabilities_CreateOrUpdateCwe(int? Cwe_Id, string? Title_Text)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_CreateOrUpdateCwe(Cwe_Id, Title_Text);
      // Both values are inputs. The method has no return, so whether the row was created or
      // updated is not reported to the caller.
      ExecuteNonQuery("Vulnerabilities_CreateOrUpdateCwe", args);
    }

    /// <summary>
    /// Updates or adds a CWE item for a TV
    /// </summary>
    public Task Vulnerabilities_CreateOrUpdateCweAsync(int? Cwe_Id, string? Title_Text)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_CreateOrUpdateCwe(Cwe_Id, Title_Text);
      return ExecuteNonQueryAsync("Vulnerabilities_CreateOrUpdateCwe", args);
    }

    /// <summary>
    /// Updates or adds a vulnerability to the database.  Returns the UniqueId field generated to uniquely identifier the vulnerability across all sources.
    /// </summary>
    public (string? UniqueId_Text, string? ActionTaken_Code) Vulnerabilities_CreateOrUpdateVulnerability<TVulnPackageEntry>(string? Ecosystem_Name, string? Source_Name, string? External_Id, DateTime? Modified_Date, DateTime? Published_Date, DateTime? Withdrawn_Date, string? Summary_Text, string? Details_Text, string? CVSSScore_Text, string? References_Text, string? CveId_Text, string? CweNumbers_Csv, IEnumerable<TVulnPackageEntry> Packages_Table, string? UniqueId_Text, string? ActionTaken_Code)
      where TVulnPackageEntry : TableTypes.IVulnPackageEntry
    {
      // Builds a fifteen-entry array: twelve scalar inputs, the package table at index 12, and the
      // two InputOutput strings at indexes 13 and 14.
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_CreateOrUpdateVulnerability(Ecosystem_Name, Source_Name, External_Id, Modified_Date, Published_Date, Withdrawn_Date, Summary_Text, Details_Text, CVSSScore_Text, References_Text, CveId_Text, CweNumbers_Csv, Packages_Table, UniqueId_Text, ActionTaken_Code);
      // ExecuteNonQuery runs the procedure. The method then relies on the output values being
      // present in the same args array, which is why the array is kept in a local rather than
      // built inline.
      ExecuteNonQuery("Vulnerabilities_CreateOrUpdateVulnerability", args);
      // args[13] is @UniqueId_Text and args[14] is @ActionTaken_Code. CoerceReturnValue converts
      // each object value to string?. Moving either parameter in ArgFactory would make this read
      // the wrong slot.
      return (CoerceReturnValue<string?>(args[13].Value), CoerceReturnValue<string?>(args[14].Value));
    }

    /// <summary>
    /// Updates or adds a vulnerability to the database.  Returns the UniqueId field generated to uniquely identifier the vulnerability across all sources.
    /// </summary>
    public async Task<(string? UniqueId_Text, string? ActionTaken_Code)> Vulnerabilities_CreateOrUpdateVulnerabilityAsync<TVulnPackageEntry>(string? Ecosystem_Name, string? Source_Name, string? External_Id, DateTime? Modified_Date, DateTime? Published_Date, DateTime? Withdrawn_Date, string? Summary_Text, string? Details_Text, string? CVSSScore_Text, string? References_Text, string? CveId_Text, string? CweNumbers_Csv, IEnumerable<TVulnPackageEntry> Packages_Table, string? UniqueId_Text, string? ActionTaken_Code)
      where TVulnPackageEntry : TableTypes.IVulnPackageEntry
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_CreateOrUpdateVulnerability(Ecosystem_Name, Source_Name, External_Id, Modified_Date, Published_Date, Withdrawn_Date, Summary_Text, Details_Text, CVSSScore_Text, References_Text, CveId_Text, CweNumbers_Csv, Packages_Table, UniqueId_Text, ActionTaken_Code);
      await ExecuteNonQueryAsync("Vulnerabilities_CreateOrUpdateVulnerability", args).ConfigureAwait(false);
      // The await on ExecuteNonQueryAsync must finish before these reads. Otherwise args[13] and
      // args[14] would still hold the values passed in.
      return (CoerceReturnValue<string?>(args[13].Value), CoerceReturnValue<string?>(args[14].Value));
    }

    /// <summary>
    /// Updates or adds a vulnerability analysis entry
    /// </summary>
    public int? Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(string? UniqueId_Text, string? Author_Text, string? Analysis_Text, int? VulnerabilityAnalysis_Id = null)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(UniqueId_Text, Author_Text, Analysis_Text, VulnerabilityAnalysis_Id);
      // Index 3 is @VulnerabilityAnalysis_Id, the InputOutput entry. Pass null to create a new
      // analysis and read the returned id; pass an existing id to target that analysis.
      return ExecuteScalar<int?>("Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis", args, 3);
    }

    /// <summary>
    /// Updates or adds a vulnerability analysis entry
    /// </summary>
    public Task<int?> Vulnerabilities_CreateOrUpdateVulnerabilityAnalysisAsync(string? UniqueId_Text, string? Author_Text, string? Analysis_Text, int? VulnerabilityAnalysis_Id = null)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(UniqueId_Text, Author_Text, Analysis_Text, VulnerabilityAnalysis_Id);
      return ExecuteScalarAsync<int?>("Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis", args, 3);
    }

    /// <summary>
    /// Returns a list of a malicious packages
    /// </summary>
    public Outputs.Vulnerabilities_GetMaliciousPackages Vulnerabilities_GetMaliciousPackages()
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetMaliciousPackages();
      // No parameters. The result is disposed at method exit, after both lists have been read from
      // it.
      using var ____result = Execute("Vulnerabilities_GetMaliciousPackages", args);
      // Two result sets are read in order: vulnerability rows first, package rows second. Both are
      // lists, not single rows, so neither uses FirstOrDefault.
      return new Outputs.Vulnerabilities_GetMaliciousPackages()
      {
        Vulnerabilities_Extended = ReadAndAdvance<Tables.Vulnerabilities_Extended>(____result),
        VulnerabilityPackages = ReadAndAdvance<Tables.VulnerabilityPackages>(____result),
      };
    }

    /// <summary>
    /// Returns a list of a malicious packages
    /// </summary>
    public async Task<Outputs.Vulnerabilities_GetMaliciousPackages> Vulnerabilities_GetMaliciousPackagesAsync()
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetMaliciousPackages();
      using var ____result = await ExecuteAsync("Vulnerabilities_GetMaliciousPackages", args).ConfigureAwait(false);
      return new Outputs.Vulnerabilities_GetMaliciousPackages()
      {
        Vulnerabilities_Extended = await ReadAndAdvanceAsync<Tables.Vulnerabilities_Extended>(____result).ConfigureAwait(false),
        VulnerabilityPackages = await ReadAndAdvanceAsync<Tables.VulnerabilityPackages>(____result).ConfigureAwait(false),
      };
    }

    /// <summary>
    /// Returns a list of vulnerabilities
    /// </summary>
    public Outputs.Vulnerabilities_GetVulnerabilitites Vulnerabilities_GetVulnerabilitites(string? Search_Text = null, string? Ecosystem_Name = null, YNIndicator? IncludeWithdrawn_Indicator = null, YNIndicator? IncludeMaliciousPackages_Indicator = null, YNIndicator? ShowOnlyPrivobexAnalysis_Indicator = null, YNIndicator? IncludeNoScore_Indicator = null, int? Skip_Count = null, int? Take_Count = null)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerabilitites(Search_Text, Ecosystem_Name, IncludeWithdrawn_Indicator, IncludeMaliciousPackages_Indicator, ShowOnlyPrivobexAnalysis_Indicator, IncludeNoScore_Indicator, Skip_Count, Take_Count);
      // All eight filter values go in as inputs. Only the two result sets come back, and their
      // sizes depend entirely on what the procedure returns.
      using var ____result = Execute("Vulnerabilities_GetVulnerabilitites", args);
      return new Outputs.Vulnerabilities_GetVulnerabilitites()
      {
        Vulnerabilities_Extended = ReadAndAdvance<Tables.Vulnerabilities_Extended>(____result),
        VulnerabilityPackages = ReadAndAdvance<Tables.VulnerabilityPackages>(____result),
      };
    }

    /// <summary>
    /// Returns a list of vulnerabilities
    /// </summary>
    public async Task<Outputs.Vulnerabilities_GetVulnerabilitites> Vulnerabilities_GetVulnerabilititesAsync(string? Search_Text = null, string? Ecosystem_Name = null, YNIndicator? IncludeWithdrawn_Indicator = null, YNIndicator? IncludeMaliciousPackages_Indicator = null, YNIndicator? ShowOnlyPrivobexAnalysis_Indicator = null, YNIndicator? IncludeNoScore_Indicator = null, int? Skip_Count = null, int? Take_Count = null)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerabilitites(Search_Text, Ecosystem_Name, IncludeWithdrawn_Indicator, IncludeMaliciousPackages_Indicator, ShowOnlyPrivobexAnalysis_Indicator, IncludeNoScore_Indicator, Skip_Count, Take_Count);
      using var ____result = await ExecuteAsync("Vulnerabilities_GetVulnerabilitites", args).ConfigureAwait(false);
      return new Outputs.Vulnerabilities_GetVulnerabilitites()
      {
        Vulnerabilities_Extended = await ReadAndAdvanceAsync<Tables.Vulnerabilities_Extended>(____result).ConfigureAwait(false),
        VulnerabilityPackages = await ReadAndAdvanceAsync<Tables.VulnerabilityPackages>(____result).ConfigureAwait(false),
      };
    }

    /// <summary>
    /// Returns a list of vulnerability statistics
    /// </summary>
    public (int? Vulnerabilites_Count, int? MaliciousPackages_Count, int? PrivobexAnalysis_Count) Vulnerabilities_GetVulnerabilitityStatistics(int? Vulnerabilites_Count = null, int? MaliciousPackages_Count = null, int? PrivobexAnalysis_Count = null)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerabilitityStatistics(Vulnerabilites_Count, MaliciousPackages_Count, PrivobexAnalysis_Count);
      // The procedure runs as a non-query; its answers arrive only through the three InputOutput
      // parameters.
      ExecuteNonQuery("Vulnerabilities_GetVulnerabilitityStatistics", args);
      // Reads indexes 0, 1 and 2 in the same order
      // ArgFactory.Vulnerabilities_GetVulnerabilitityStatistics lays them out. Each value goes
      // through CoerceReturnValue to int?, so a slot left null yields null in the tuple.
      return (CoerceReturnValue<int?>(args[0].Value), CoerceReturnValue<int?>(args[1].Value), CoerceReturnValue<int?>(args[2].Value));
    }

    /// <summary>
    /// Returns a list of vulnerability statistics
    /// </summary>
    public async Task<(int? Vulnerabilites_Count, int? MaliciousPackages_Count, int? PrivobexAnalysis_Count)> Vulnerabilities_GetVulnerabilitityStatisticsAsync(int? Vulnerabilites_Count = null, int? MaliciousPackages_Count = null, int? PrivobexAnalysis_Count = null)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerabilitityStatistics(Vulnerabilites_Count, MaliciousPackages_Count, PrivobexAnalysis_Count);
      await ExecuteNonQueryAsync("Vulnerabilities_GetVulnerabilitityStatistics", args).ConfigureAwait(false);
      // The await completes the procedure before the three slots are read. Without it the tuple
      // would echo back the values passed in.
      return (CoerceReturnValue<int?>(args[0].Value), CoerceReturnValue<int?>(args[1].Value), CoerceReturnValue<int?>(args[2].Value));
    }

    /// <summary>
    /// Returns the vulnerability by id
    /// </summary>
    public Outputs.Vulnerabilities_GetVulnerability Vulnerabilities_GetVulnerability(string? UniqueId_Text)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerability(UniqueId_Text);
      // Three result sets are read in order: one vulnerability row, its packages, then its Cwes.
      // Only the first is collapsed to a single nullable row.
      using var ____result = Execute("Vulnerabilities_GetVulnerability", args);
      return new Outputs.Vulnerabilities_GetVulnerability()
      {
        Vulnerabilities_Extended = ReadAndAdvance<Tables.Vulnerabilities_Extended>(____result).FirstOrDefault(),
        VulnerabilityPackages = ReadAndAdvance<Tables.VulnerabilityPackages>(____result),
        Cwes = ReadAndAdvance<Tables.Cwes>(____result),
      };
    }

    /// <summary>
    /// Returns the vulnerability by id
    /// </summary>
    public async Task<Outputs.Vulnerabilities_GetVulnerability> Vulnerabilities_GetVulnerabilityAsync(string? UniqueId_Text)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerability(UniqueId_Text);
      using var ____result = await ExecuteAsync("Vulnerabilities_GetVulnerability", args).ConfigureAwait(false);
      return new Outputs.Vulnerabilities_GetVulnerability()
      {
        Vulnerabilities_Extended = (await ReadAndAdvanceAsync<Tables.Vulnerabilities_Extended>(____result).ConfigureAwait(false)).FirstOrDefault(),
        VulnerabilityPackages = await ReadAndAdvanceAsync<Tables.VulnerabilityPackages>(____result).ConfigureAwait(false),
        Cwes = await ReadAndAdvanceAsync<Tables.Cwes>(____result).ConfigureAwait(false),
      };
    }

    /// <summary>
    /// Returns analysis by id
    /// </summary>
    public Tables.VulnerabilityAnalysis? Vulnerabilities_GetVulnerabilityAnalysis(string? VulnerabilityAnalysis_Id)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerabilityAnalysis(VulnerabilityAnalysis_Id);
      // Returns one Tables.VulnerabilityAnalysis or null. The id is sent as an AnsiString
      // parameter, matching the string type of this method's argument.
      return ExecuteRow<Tables.VulnerabilityAnalysis>("Vulnerabilities_GetVulnerabilityAnalysis", args);
    }

    /// <summary>
    /// Returns analysis by id
    /// </summary>
    public Task<Tables.VulnerabilityAnalysis?> Vulnerabilities_GetVulnerabilityAnalysisAsync(string? VulnerabilityAnalysis_Id)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerabilityAnalysis(VulnerabilityAnalysis_Id);
      return ExecuteRowAsync<Tables.VulnerabilityAnalysis>("Vulnerabilities_GetVulnerabilityAnalysis", args);
    }

    /// <summary>
    /// Returns analysis by vulnerability id
    /// </summary>
    public Tables.VulnerabilityAnalysis? Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId(string? UniqueId_Text)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId(UniqueId_Text);
      // Same row type as Vulnerabilities_GetVulnerabilityAnalysis, but the key is the
      // vulnerability's UniqueId_Text. A vulnerability with no analysis yields null.
      return ExecuteRow<Tables.VulnerabilityAnalysis>("Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId", args);
    }

    /// <summary>
    /// Returns analysis by vulnerability id
    /// </summary>
    public Task<Tables.VulnerabilityAnalysis?> Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityIdAsync(string? UniqueId_Text)
    {
      GenericDbParameter[] args = ArgFactory.Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId(UniqueId_Text);
      return ExecuteRowAsync<Tables.VulnerabilityAnalysis>("Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId", args);
    }

    /// <summary>
    /// Global, basic context
    /// </summary>
    public static Context Default { get; } = new Context(false);

    /// <summary>
    /// The public constructor uses the base class's parameterless constructor, unlike Default,
    /// which passes false through the private constructor below. An instance made here is separate
    /// from Default.
    /// </summary>
    public Context()
    {
    }

    /// <summary>
    /// Private, so within this class only the Default initializer can choose the keepConnection
    /// value; it is forwarded unchanged to TelbeRoDatabaseContext.
    /// </summary>
    private Context(bool keepConnection) : base(keepConnection)
    {
    }

    /// <summary>
    /// Builds the argument arrays, one factory per procedure. Both the blocking and async Context
    /// methods call the same factory, so the parameter names, types, directions and positions are
    /// defined in one place. Output values are read back by array index, so positions matter as
    /// much as names.
    /// </summary>
    private static class ArgFactory
    {
      /// <summary>
      /// Array.Empty returns one cached zero-length array, so every no-argument procedure here
      /// shares the same instance. It has no slots to read back.
      /// </summary>
      public static GenericDbParameter[] Configuration_GetConfiguration()
        => Array.Empty<GenericDbParameter>();
      public static GenericDbParameter[] Configuration_GetOrAddValue(string? Key_Name, string? Value_Text)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Key_Name", DbType.AnsiString, -1, ParameterDirection.Input, Key_Name),
          new GenericDbParameter("@Value_Text", DbType.String, -1, ParameterDirection.InputOutput, Value_Text),
        };
      }
      /// <summary>
      /// A single input parameter. Size -1 is passed here as on every typed parameter in this
      /// factory.
      /// </summary>
      public static GenericDbParameter[] Configuration_GetValue(string? Key_Name)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Key_Name", DbType.AnsiString, -1, ParameterDirection.Input, Key_Name),
        };
      }
      /// <summary>
      /// Same names and types as Configuration_GetOrAddValue, but both are plain inputs, since
      /// Configuration_SetValue reads nothing back.
      /// </summary>
      public static GenericDbParameter[] Configuration_SetValue(string? Key_Name, string? Value_Text)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Key_Name", DbType.AnsiString, -1, ParameterDirection.Input, Key_Name),
          new GenericDbParameter("@Value_Text", DbType.String, -1, ParameterDirection.Input, Value_Text),
        };
      }
      public static GenericDbParameter[] Events_RaiseEvent(string? Event_Code, int? Feed_Id = null, string? Detail1_Name = null, string? Detail1_Value = null, string? Detail2_Name = null, string? Detail2_Value = null, string? Detail3_Name = null, string? Detail3_Value = null, string? Detail4_Name = null, string? Detail4_Value = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Event_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, Event_Code),
          new GenericDbParameter("@Feed_Id", DbType.Int32, -1, ParameterDirection.Input, Feed_Id),
          new GenericDbParameter("@Detail1_Name", DbType.String, -1, ParameterDirection.Input, Detail1_Name),
          new GenericDbParameter("@Detail1_Value", DbType.String, -1, ParameterDirection.Input, Detail1_Value),
          new GenericDbParameter("@Detail2_Name", DbType.String, -1, ParameterDirection.Input, Detail2_Name),
          new GenericDbParameter("@Detail2_Value", DbType.String, -1, ParameterDirection.Input, Detail2_Value),
          new GenericDbParameter("@Detail3_Name", DbType.String, -1, ParameterDirection.Input, Detail3_Name),
          new GenericDbParameter("@Detail3_Value", DbType.String, -1, ParameterDirection.Input, Detail3_Value),
          new GenericDbParameter("@Detail4_Name", DbType.String, -1, ParameterDirection.Input, Detail4_Name),
          new GenericDbParameter("@Detail4_Value", DbType.String, -1, ParameterDirection.Input, Detail4_Value),
        };
      }
      /// <summary>
      /// Takes the rows as a non-generic IEnumerable, so one factory serves any element type the
      /// generic Context methods allow. The table parameter uses the two-argument constructor, with
      /// no DbType, direction or size.
      /// </summary>
      public static GenericDbParameter[] Executions_AddLogEntries(int? Execution_Id, int? Scope_Sequence, System.Collections.IEnumerable LogEntries_Table, int? Start_Sequence)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.Input, Execution_Id),
          new GenericDbParameter("@Scope_Sequence", DbType.Int32, -1, ParameterDirection.Input, Scope_Sequence),
          new GenericDbParameter("@LogEntries_Table", LogEntries_Table),
          new GenericDbParameter("@Start_Sequence", DbType.Int32, -1, ParameterDirection.Input, Start_Sequence),
        };
      }
      public static GenericDbParameter[] Executions_AddLogEntry(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, string? LogEntry_Text, DateTime? LogEntry_Date, int? LogEntry_Sequence = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.Input, Execution_Id),
          new GenericDbParameter("@Scope_Sequence", DbType.Int32, -1, ParameterDirection.Input, Scope_Sequence),
          new GenericDbParameter("@LogEntry_Level", DbType.Int32, -1, ParameterDirection.Input, LogEntry_Level),
          new GenericDbParameter("@LogEntry_Text", DbType.AnsiString, -1, ParameterDirection.Input, LogEntry_Text),
          new GenericDbParameter("@LogEntry_Date", DbType.DateTime, -1, ParameterDirection.Input, LogEntry_Date),
          new GenericDbParameter("@LogEntry_Sequence", DbType.Int32, -1, ParameterDirection.Input, LogEntry_Sequence),
        };
      }
      public static GenericDbParameter[] Executions_BeginExecution(string? ExecutionName_Text, int? Execution_Id = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@ExecutionName_Text", DbType.AnsiString, -1, ParameterDirection.Input, ExecutionName_Text),
          new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.InputOutput, Execution_Id),
        };
      }
      /// <summary>
      /// Both are inputs. The status code is fixed-length ANSI text, while the id is Int32.
      /// </summary>
      public static GenericDbParameter[] Executions_CompleteExecution(int? Execution_Id, string? ExecutionStatus_Code = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.Input, Execution_Id),
          new GenericDbParameter("@ExecutionStatus_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ExecutionStatus_Code),
        };
      }
      /// <summary>
      /// SetHighest_Indicator is a YNIndicator? handed to a fixed-length ANSI string parameter. The
      /// conversion of the enum value to text is left to GenericDbParameter.
      /// </summary>
      public static GenericDbParameter[] Executions_CompleteLogScope(int? Execution_Id, int? Scope_Sequence, DateTime? End_Date, int? HighestLogEntry_Level = null, YNIndicator? SetHighest_Indicator = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.Input, Execution_Id),
          new GenericDbParameter("@Scope_Sequence", DbType.Int32, -1, ParameterDirection.Input, Scope_Sequence),
          new GenericDbParameter("@End_Date", DbType.DateTime, -1, ParameterDirection.Input, End_Date),
          new GenericDbParameter("@HighestLogEntry_Level", DbType.Int32, -1, ParameterDirection.Input, HighestLogEntry_Level),
          new GenericDbParameter("@SetHighest_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, SetHighest_Indicator),
        };
      }
      public static GenericDbParameter[] Executions_CreateLogScope(int? Execution_Id, string? Scope_Name, int? Parent_Scope_Sequence, DateTime? Start_Date, int? Scope_Sequence = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.Input, Execution_Id),
          new GenericDbParameter("@Scope_Name", DbType.AnsiString, -1, ParameterDirection.Input, Scope_Name),
          new GenericDbParameter("@Parent_Scope_Sequence", DbType.Int32, -1, ParameterDirection.Input, Parent_Scope_Sequence),
          new GenericDbParameter("@Start_Date", DbType.DateTime, -1, ParameterDirection.Input, Start_Date),
          new GenericDbParameter("@Scope_Sequence", DbType.Int32, -1, ParameterDirection.InputOutput, Scope_Sequence),
        };
      }
      /// <summary>
      /// No parameters. It shares the cached empty array with the other no-argument procedures.
      /// </summary>
      public static GenericDbParameter[] Executions_FailExecutions()
        => Array.Empty<GenericDbParameter>();
      public static GenericDbParameter[] Executions_GetExecutions()
        => Array.Empty<GenericDbParameter>();
      /// <summary>
      /// A single Int32 input. Executions_GetLogEntries gets all of its data from result sets.
      /// </summary>
      public static GenericDbParameter[] Executions_GetLogEntries(int? Execution_Id)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.Input, Execution_Id),
        };
      }
      public static GenericDbParameter[] HandleError()
        => Array.Empty<GenericDbParameter>();
      /// <summary>
      /// Two inputs: the Cwe number as Int32 and its title as non-Unicode AnsiString.
      /// </summary>
      public static GenericDbParameter[] Vulnerabilities_CreateOrUpdateCwe(int? Cwe_Id, string? Title_Text)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Cwe_Id", DbType.Int32, -1, ParameterDirection.Input, Cwe_Id),
          new GenericDbParameter("@Title_Text", DbType.AnsiString, -1, ParameterDirection.Input, Title_Text),
        };
      }
      public static GenericDbParameter[] Vulnerabilities_CreateOrUpdateVulnerability(string? Ecosystem_Name, string? Source_Name, string? External_Id, DateTime? Modified_Date, DateTime? Published_Date, DateTime? Withdrawn_Date, string? Summary_Text, string? Details_Text, string? CVSSScore_Text, string? References_Text, string? CveId_Text, string? CweNumbers_Csv, System.Collections.IEnumerable Packages_Table, string? UniqueId_Text, string? ActionTaken_Code)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Ecosystem_Name", DbType.AnsiString, -1, ParameterDirection.Input, Ecosystem_Name),
          new GenericDbParameter("@Source_Name", DbType.AnsiString, -1, ParameterDirection.Input, Source_Name),
          new GenericDbParameter("@External_Id", DbType.AnsiString, -1, ParameterDirection.Input, External_Id),
          new GenericDbParameter("@Modified_Date", DbType.DateTime, -1, ParameterDirection.Input, Modified_Date),
          new GenericDbParameter("@Published_Date", DbType.DateTime, -1, ParameterDirection.Input, Published_Date),
          new GenericDbParameter("@Withdrawn_Date", DbType.DateTime, -1, ParameterDirection.Input, Withdrawn_Date),
          new GenericDbParameter("@Summary_Text", DbType.AnsiString, -1, ParameterDirection.Input, Summary_Text),
          new GenericDbParameter("@Details_Text", DbType.AnsiString, -1, ParameterDirection.Input, Details_Text),
          new GenericDbParameter("@CVSSScore_Text", DbType.AnsiString, -1, ParameterDirection.Input, CVSSScore_Text),
          new GenericDbParameter("@References_Text", DbType.AnsiString, -1, ParameterDirection.Input, References_Text),
          new GenericDbParameter("@CveId_Text", DbType.AnsiString, -1, ParameterDirection.Input, CveId_Text),
          new GenericDbParameter("@CweNumbers_Csv", DbType.AnsiString, -1, ParameterDirection.Input, CweNumbers_Csv),
          new GenericDbParameter("@Packages_Table", Packages_Table),
          new GenericDbParameter("@UniqueId_Text", DbType.AnsiString, -1, ParameterDirection.InputOutput, UniqueId_Text),
          new GenericDbParameter("@ActionTaken_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.InputOutput, ActionTaken_Code),
        };
      }
      public static GenericDbParameter[] Vulnerabilities_CreateOrUpdateVulnerabilityAnalysis(string? UniqueId_Text, string? Author_Text, string? Analysis_Text, int? VulnerabilityAnalysis_Id = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@UniqueId_Text", DbType.AnsiString, -1, ParameterDirection.Input, UniqueId_Text),
          new GenericDbParameter("@Author_Text", DbType.AnsiString, -1, ParameterDirection.Input, Author_Text),
          new GenericDbParameter("@Analysis_Text", DbType.AnsiString, -1, ParameterDirection.Input, Analysis_Text),
          new GenericDbParameter("@VulnerabilityAnalysis_Id", DbType.Int32, -1, ParameterDirection.InputOutput, VulnerabilityAnalysis_Id),
        };
      }
      public static GenericDbParameter[] Vulnerabilities_GetMaliciousPackages()
        => Array.Empty<GenericDbParameter>();
      /// <summary>
      /// Eight inputs in the procedure's order. Four of them are YNIndicator? flags sent as
      /// fixed-length ANSI strings, and none is read back, so results arrive only as result sets.
      /// </summary>
      public static GenericDbParameter[] Vulnerabilities_GetVulnerabilitites(string? Search_Text = null, string? Ecosystem_Name = null, YNIndicator? IncludeWithdrawn_Indicator = null, YNIndicator? IncludeMaliciousPackages_Indicator = null, YNIndicator? ShowOnlyPrivobexAnalysis_Indicator = null, YNIndicator? IncludeNoScore_Indicator = null, int? Skip_Count = null, int? Take_Count = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Search_Text", DbType.AnsiString, -1, ParameterDirection.Input, Search_Text),
          new GenericDbParameter("@Ecosystem_Name", DbType.AnsiString, -1, ParameterDirection.Input, Ecosystem_Name),
          new GenericDbParameter("@IncludeWithdrawn_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, IncludeWithdrawn_Indicator),
          new GenericDbParameter("@IncludeMaliciousPackages_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, IncludeMaliciousPackages_Indicator),
          new GenericDbParameter("@ShowOnlyPrivobexAnalysis_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ShowOnlyPrivobexAnalysis_Indicator),
          new GenericDbParameter("@IncludeNoScore_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, IncludeNoScore_Indicator),
          new GenericDbParameter("@Skip_Count", DbType.Int32, -1, ParameterDirection.Input, Skip_Count),
          new GenericDbParameter("@Take_Count", DbType.Int32, -1, ParameterDirection.Input, Take_Count),
        };
      }
      /// <summary>
      /// All three entries are InputOutput at indexes 0, 1 and 2. That is the order
      /// Vulnerabilities_GetVulnerabilitityStatistics uses when filling its tuple.
      /// </summary>
      public static GenericDbParameter[] Vulnerabilities_GetVulnerabilitityStatistics(int? Vulnerabilites_Count = null, int? MaliciousPackages_Count = null, int? PrivobexAnalysis_Count = null)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@Vulnerabilites_Count", DbType.Int32, -1, ParameterDirection.InputOutput, Vulnerabilites_Count),
          new GenericDbParameter("@MaliciousPackages_Count", DbType.Int32, -1, ParameterDirection.InputOutput, MaliciousPackages_Count),
          new GenericDbParameter("@PrivobexAnalysis_Count", DbType.Int32, -1, ParameterDirection.InputOutput, PrivobexAnalysis_Count),
        };
      }
      public static GenericDbParameter[] Vulnerabilities_GetVulnerability(string? UniqueId_Text)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@UniqueId_Text", DbType.AnsiString, -1, ParameterDirection.Input, UniqueId_Text),
        };
      }
      /// <summary>
      /// The id goes out as AnsiString rather than Int32. A numeric id from the create method must
      /// be passed in its text form, for example 42 as "42".
      /// </summary>
      public static GenericDbParameter[] Vulnerabilities_GetVulnerabilityAnalysis(string? VulnerabilityAnalysis_Id)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@VulnerabilityAnalysis_Id", DbType.AnsiString, -1, ParameterDirection.Input, VulnerabilityAnalysis_Id),
        };
      }
      /// <summary>
      /// Identical in shape to Vulnerabilities_GetVulnerability's factory. Only the procedure name
      /// used by the Context method differs.
      /// </summary>
      public static GenericDbParameter[] Vulnerabilities_GetVulnerabilityAnalysisByVulnerabilityId(string? UniqueId_Text)
      {
        return new GenericDbParameter[]
        {
          new GenericDbParameter("@UniqueId_Text", DbType.AnsiString, -1, ParameterDirection.Input, UniqueId_Text),
        };
      }
    }

  }

  /// <summary>
  /// Holder types for procedures that return more than one result set. Each property matches one
  /// result set in the order the Context methods read them, and each type offers Deconstruct for
  /// tuple-style unpacking.
  /// </summary>
  public static class Outputs
  {
    /// <summary>
    /// Holds the three result sets of Executions_GetLogEntries. It is sealed and init-only, so once
    /// built its references cannot be replaced, though the lists themselves are IList.
    /// </summary>
    public sealed class Executions_GetLogEntries
    {
      /// <summary>
      /// Optional and nullable because Context fills it with FirstOrDefault of the first result
      /// set. It stays null when no execution row comes back.
      /// </summary>
      public Tables.Executions? Executions { get; init; }
      /// <summary>
      /// Marked required, so an object initializer that omits it will not compile. Context always
      /// assigns the list from the second result set.
      /// </summary>
      public required IList<Tables.ScopedExecutionLogs> ScopedExecutionLogs { get; init; }
      public required IList<Tables.ScopedExecutionLogEntries> ScopedExecutionLogEntries { get; init; }

      /// <summary>
      /// Lets callers write var (execution, scopes, entries) = result. The out order matches the
      /// result-set order.
      /// </summary>
      public void Deconstruct(out Tables.Executions? executions, out IList<Tables.ScopedExecutionLogs> scopedExecutionLogs, out IList<Tables.ScopedExecutionLogEntries> scopedExecutionLogEntries)
      {
        executions = this.Executions;
        scopedExecutionLogs = this.ScopedExecutionLogs;
        scopedExecutionLogEntries = this.ScopedExecutionLogEntries;
      }
    }

    /// <summary>
    /// Both lists are required and both come from result sets read in this order, first
    /// vulnerability rows, then package rows.
    /// </summary>
    public sealed class Vulnerabilities_GetMaliciousPackages
    {
      public required IList<Tables.Vulnerabilities_Extended> Vulnerabilities_Extended { get; init; }
      public required IList<Tables.VulnerabilityPackages> VulnerabilityPackages { get; init; }

      /// <summary>
      /// The out order matches the read order, so var (vulns, packages) = result gives the two
      /// lists.
      /// </summary>
      public void Deconstruct(out IList<Tables.Vulnerabilities_Extended> vulnerabilities_Extended, out IList<Tables.VulnerabilityPackages> vulnerabilityPackages)
      {
        vulnerabilities_Extended = this.Vulnerabilities_Extended;
        vulnerabilityPackages = this.VulnerabilityPackages;
      }
    }

    /// <summary>
    /// Same shape as the malicious-package holder, kept as a separate type so each procedure has
    /// its own output type.
    /// </summary>
    public sealed class Vulnerabilities_GetVulnerabilitites
    {
      public required IList<Tables.Vulnerabilities_Extended> Vulnerabilities_Extended { get; init; }
      public required IList<Tables.VulnerabilityPackages> VulnerabilityPackages { get; init; }

      public void Deconstruct(out IList<Tables.Vulnerabilities_Extended> vulnerabilities_Extended, out IList<Tables.VulnerabilityPackages> vulnerabilityPackages)
      {
        vulnerabilities_Extended = this.Vulnerabilities_Extended;
        vulnerabilityPackages = this.VulnerabilityPackages;
      }
    }

    /// <summary>
    /// Holds one optional vulnerability row plus its package and Cwe lists, in the order
    /// Vulnerabilities_GetVulnerability reads them.
    /// </summary>
    public sealed class Vulnerabilities_GetVulnerability
    {
      /// <summary>
      /// Nullable and not required, since Context fills it with FirstOrDefault. It is null when no
      /// row matches the id.
      /// </summary>
      public Tables.Vulnerabilities_Extended? Vulnerabilities_Extended { get; init; }
      public required IList<Tables.VulnerabilityPackages> VulnerabilityPackages { get; init; }
      public required IList<Tables.Cwes> Cwes { get; init; }

      /// <summary>
      /// Unpacks as var (vuln, packages, cwes). Check vuln for null before using it, while the two
      /// lists are always set by Context.
      /// </summary>
      public void Deconstruct(out Tables.Vulnerabilities_Extended? vulnerabilities_Extended, out IList<Tables.VulnerabilityPackages> vulnerabilityPackages, out IList<Tables.Cwes> cwes)
      {
        vulnerabilities_Extended = this.Vulnerabilities_Extended;
        vulnerabilityPackages = this.VulnerabilityPackages;
        cwes = this.Cwes;
      }
    }
  }
}
