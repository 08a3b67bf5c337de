using System.Collections;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.Data.SqlClient.Server;

namespace Privobex.Data;

/// <summary>
/// A stored procedure parameter that is independent of the provider until it is sent.
/// </summary>
public sealed class GenericDbParameter
{
    private readonly IEnumerable? table;

    public GenericDbParameter(string name, DbType type, int size, ParameterDirection direction, object? value)
    {
        this.Name = name;
        this.Type = type;
        this.Size = size;
        this.Direction = direction;
        this.Value = value;
    }

    /// <summary>
    /// A table-valued parameter whose items are <see cref="ITableValuedInput"/> rows.
    /// </summary>
    public GenericDbParameter(string name, IEnumerable table)
    {
        this.Name = name;
        this.Direction = ParameterDirection.Input;
        this.table = table;
    }

    public string Name { get; }
    public DbType Type { get; }
    public int Size { get; }
    public ParameterDirection Direction { get; }
    /// <summary>
    /// The value sent; after the call, output parameters hold what the procedure returned.
    /// </summary>
    public object? Value { get; set; }

    internal SqlParameter ToSqlParameter()
    {
        if (this.table != null)
        {
            var records = this.table.Cast<ITableValuedInput>().Select(r => r.ToSqlDataRecord()).ToList();
            // SqlClient refuses an empty record list; a null value sends the table with no rows.
            return new SqlParameter(this.Name, SqlDbType.Structured) { Value = records.Count > 0 ? records : null };
        }

        var value = this.Value is YNIndicator yn ? ((char)yn).ToString() : this.Value;
        var parameter = new SqlParameter { ParameterName = this.Name, DbType = this.Type, Direction = this.Direction, Value = value ?? DBNull.Value };
        if (this.Type is DbType.AnsiString or DbType.String)
            parameter.Size = this.Size;
        else if (this.Type is DbType.AnsiStringFixedLength or DbType.StringFixedLength)
            parameter.Size = this.Size > 0 ? this.Size : Math.Max((value as string)?.Length ?? 1, 1);
        return parameter;
    }
}
