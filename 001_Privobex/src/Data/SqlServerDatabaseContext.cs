/*
 * Runs SQL Server stored procedures and maps their results. Every call goes through CreateCommand,
 * which uses the kept connection or opens a new one, and converts each GenericDbParameter to a
 * SqlParameter in argument order. Reader calls hand the connection to a StrongDataReader, which
 * closes it when disposed. Non-query calls close it themselves and then copy output values back
 * into the arguments by that same order. Run and RunAsync log SQL failures and close a per-call
 * connection before rethrowing.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Microsoft.Data.SqlClient;
using Privobex.Diagnostics;

namespace Privobex.Data;

/// <summary>
/// Calls SQL Server stored procedures. With keepConnection, one connection stays open for the
/// context's lifetime; otherwise each call opens its own (pooled) connection.
/// </summary>
public abstract class SqlServerDatabaseContext : IDisposable
{
    /// <summary>
    /// Set only by the constructor. When true, the first connection opened is stored and reused by
    /// every later call until Dispose.
    /// </summary>
    private readonly bool keepConnection;
    /// <summary>
    /// The kept connection. It is null until the first call when keepConnection is true, and it
    /// stays null otherwise.
    /// </summary>
    private SqlConnection? connection;

    protected SqlServerDatabaseContext()
    {
    }

    protected SqlServerDatabaseContext(bool keepConnection) => this.keepConnection = keepConnection;

    /// <summary>
    /// Name of the user on whose behalf the calls are made.
    /// </summary>
    public virtual string UserName => Environment.UserName;

    /// <summary>
    /// Returns the connection string to use; null lets a derived context supply its configured one.
    /// </summary>
    protected virtual string? GetConnectionString() => null;

    /// <summary>
    /// Lazy: the procedure runs only when enumeration starts. The reader and its connection close
    /// when enumeration finishes or the enumerator is disposed early.
    /// </summary>
    protected IEnumerable<T> EnumerateTable<T>(string name, GenericDbParameter[] args)
    {
        using var result = this.Execute(name, args);
        while (result.Reader.Read())
            yield return result.ReadRow<T>();
    }

    protected async IAsyncEnumerable<T> EnumerateTableAsync<T>(string name, GenericDbParameter[] args, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        await using var result = await this.ExecuteAsync(name, args).ConfigureAwait(false);
        while (await result.Reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            yield return result.ReadRow<T>();
    }

    /// <summary>
    /// FirstOrDefault stops after the first row and disposes the enumerator, so the reader closes
    /// at once. A procedure that returns no rows gives null.
    /// </summary>
    protected T? ExecuteRow<T>(string name, GenericDbParameter[] args) where T : class => this.EnumerateTable<T>(name, args).FirstOrDefault();

    /// <summary>
    /// Returning inside await foreach disposes the async enumerator, which closes the reader just
    /// as the synchronous version does.
    /// </summary>
    protected async Task<T?> ExecuteRowAsync<T>(string name, GenericDbParameter[] args) where T : class
    {
        await foreach (var row in this.EnumerateTableAsync<T>(name, args).ConfigureAwait(false))
            return row;
        return null;
    }

    /// <summary>
    /// Runs the procedure and returns the output value of args[index].
    /// </summary>
    protected T? ExecuteScalar<T>(string name, GenericDbParameter[] args, int index)
    {
        this.ExecuteNonQuery(name, args);
        // Example: with args[2] declared as Output, ExecuteNonQuery copies the procedure's value
        // into args[2].Value. Coerce then converts it to T, with DBNull becoming null.
        return CoerceReturnValue<T>(args[index].Value);
    }

    protected async Task<T?> ExecuteScalarAsync<T>(string name, GenericDbParameter[] args, int index)
    {
        await this.ExecuteNonQueryAsync(name, args).ConfigureAwait(false);
        return CoerceReturnValue<T>(args[index].Value);
    }

    protected void ExecuteNonQuery(string name, GenericDbParameter[] args)
    {
        // With async false, CreateCommand never awaits, so its task has already completed and
        // GetResult does not block.
        var (command, owner) = this.CreateCommand(name, args, false).GetAwaiter().GetResult();
        // Run gets null here because this using already closes the connection. For a kept
        // connection the owner is null, and using ignores it.
        using (owner)
            Run(name, null, () => command.ExecuteNonQuery());
        // Output values stay on the SqlParameter objects after the connection closes, so they can
        // still be copied here.
        CopyOutputs(command, args);
    }

    protected async Task ExecuteNonQueryAsync(string name, GenericDbParameter[] args)
    {
        var (command, owner) = await this.CreateCommand(name, args, true).ConfigureAwait(false);
        using (owner)
            await RunAsync(name, null, command.ExecuteNonQueryAsync).ConfigureAwait(false);
        CopyOutputs(command, args);
    }

    /// <summary>
    /// Runs the procedure and returns its reader; read each result set with ReadAndAdvance.
    /// </summary>
    protected StrongDataReader Execute(string name, GenericDbParameter[] args)
    {
        var (command, owner) = this.CreateCommand(name, args, false).GetAwaiter().GetResult();
        // On success the owner passes to the reader, which closes it on dispose. On a SQL error,
        // Run closes it because no reader is returned.
        return new StrongDataReader(Run(name, owner, () => command.ExecuteReader()), owner);
    }

    protected async Task<StrongDataReader> ExecuteAsync(string name, GenericDbParameter[] args)
    {
        var (command, owner) = await this.CreateCommand(name, args, true).ConfigureAwait(false);
        return new StrongDataReader(await RunAsync(name, owner, command.ExecuteReaderAsync).ConfigureAwait(false), owner);
    }

    /// <summary>
    /// Reads the current result set and moves the reader to the next one.
    /// </summary>
    protected IList<T> ReadAndAdvance<T>(StrongDataReader result)
    {
        // The current result set must be read before NextResult moves on. Call this once per
        // result set, in the order the procedure returns them.
        var list = result.ReadAll<T>();
        result.Reader.NextResult();
        return list;
    }

    protected async Task<IList<T>> ReadAndAdvanceAsync<T>(StrongDataReader result)
    {
        var list = await result.ReadAllAsync<T>().ConfigureAwait(false);
        await result.Reader.NextResultAsync().ConfigureAwait(false);
        return list;
    }

    protected static T? CoerceReturnValue<T>(object? value) => (T?)StrongDataReader.Coerce(value, typeof(T));

    public void Dispose()
    {
        // Closes only the kept connection. Clearing the field lets a later call open and keep a
        // fresh one.
        this.connection?.Dispose();
        this.connection = null;
    }

    private async Task<(SqlCommand Command, IDisposable? Owner)> CreateCommand(string name, GenericDbParameter[] args, bool async)
    {
        var connection = this.connection;
        if (connection == null)
        {
            // A missing connection string throws before any connection is opened.
            connection = new SqlConnection(this.GetConnectionString() ?? throw new InvalidOperationException("Database connection string not configured."));
            if (async)
                await connection.OpenAsync().ConfigureAwait(false);
            else
                connection.Open();
            // Only a kept connection is remembered; otherwise the caller owns the connection and
            // closes it.
            if (this.keepConnection)
                this.connection = connection;
        }

        // Parameters are added in args order, and CopyOutputs relies on this to match
        // command.Parameters[i] to args[i].
        var command = new SqlCommand(name, connection) { CommandType = CommandType.StoredProcedure };
        foreach (var arg in args)
            command.Parameters.Add(arg.ToSqlParameter());
        // A null owner marks a kept connection, which only Dispose closes.
        return (command, this.keepConnection ? null : connection);
    }

    private static void CopyOutputs(SqlCommand command, GenericDbParameter[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            // Output, InputOutput and ReturnValue arguments all receive the returned value.
            if (args[i].Direction != ParameterDirection.Input)
                args[i].Value = command.Parameters[i].Value;
        }
    }

    /// <summary>
    /// Logs a failed call through <see cref="Logger"/> and closes the call's own connection before
    /// the exception goes on to the caller.
    /// </summary>
    private static T Run<T>(string name, IDisposable? owner, Func<T> call)
    {
        try
        {
            return call();
        }
        catch (SqlException ex)
        {
            Logger.Error($"Error calling {name}: {ex.Message}");
            // The owner is null for a kept connection, so that connection stays open for later
            // calls.
            owner?.Dispose();
            throw;
        }
    }

    private static async Task<T> RunAsync<T>(string name, IDisposable? owner, Func<Task<T>> call)
    {
        try
        {
            return await call().ConfigureAwait(false);
        }
        catch (SqlException ex)
        {
            Logger.Error($"Error calling {name}: {ex.Message}");
            owner?.Dispose();
            throw;
        }
    }
}
