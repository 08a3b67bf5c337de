/*
 * Turns the rows of a data reader into instances of T by matching column names to writable public
 * properties, ignoring case. Each value is converted with Coerce. Property maps are cached per
 * type and shared by all readers. Disposal closes the reader before the owning connection.
 */
using System.Collections.Concurrent;
using System.Data.Common;
using System.Reflection;

namespace Privobex.Data;

/// <summary>
/// Reads the result sets of one procedure call into typed rows; disposing it closes the reader
/// and, unless the context keeps it, the connection.
/// </summary>
public sealed class StrongDataReader : IDisposable, IAsyncDisposable
{
    /// <summary>
    /// Shared by all instances and threads; the map for a row type is built on the first ReadRow
    /// for that type.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> properties = new();
    private readonly IDisposable? owner;

    internal StrongDataReader(DbDataReader reader, IDisposable? owner)
    {
        this.Reader = reader;
        this.owner = owner;
    }

    internal DbDataReader Reader { get; }

    /// <summary>
    /// Drains an async sequence, such as the one from EnumerateTableAsync, into a list.
    /// </summary>
    public static async Task<IList<T>> ToListAsync<T>(IAsyncEnumerable<T> source)
    {
        var list = new List<T>();
        await foreach (var item in source.ConfigureAwait(false))
            list.Add(item);
        return list;
    }

    /// <summary>
    /// Builds a record from the current row, setting each property named like a column.
    /// </summary>
    internal T ReadRow<T>()
    {
        var map = properties.GetOrAdd(typeof(T), t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase));
        // T needs a public parameterless constructor. Properties without a matching column keep
        // their defaults, and columns without a matching property are skipped.
        var row = Activator.CreateInstance<T>();
        for (int i = 0; i < this.Reader.FieldCount; i++)
        {
            if (map.TryGetValue(this.Reader.GetName(i), out var property))
                property.SetValue(row, Coerce(this.Reader.GetValue(i), property.PropertyType));
        }
        return row;
    }

    internal static object? Coerce(object? value, Type type)
    {
        if (value is null or DBNull)
            return null;

        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsInstanceOfType(value))
            return value;
        // Y/N columns come back as text, and the first character is cast, so "Y" gives Yes.
        if (type == typeof(YNIndicator))
            return (YNIndicator)value.ToString()![0];
        // Example: an Int64 5 read for an int property goes through Convert.ChangeType, while an
        // int 1 for an enum property becomes the member whose value is 1.
        return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
    }

    internal List<T> ReadAll<T>()
    {
        var list = new List<T>();
        while (this.Reader.Read())
            list.Add(this.ReadRow<T>());
        return list;
    }

    internal async Task<List<T>> ReadAllAsync<T>()
    {
        var list = new List<T>();
        while (await this.Reader.ReadAsync().ConfigureAwait(false))
            list.Add(this.ReadRow<T>());
        return list;
    }

    public void Dispose()
    {
        this.Reader.Dispose();
        this.owner?.Dispose();
    }

    public async ValueTask DisposeAsync()
    {
        await this.Reader.DisposeAsync().ConfigureAwait(false);
        this.owner?.Dispose();
    }
}
