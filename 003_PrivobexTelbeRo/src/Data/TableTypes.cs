/*
 * Defines table-valued input rows for SQL calls. Each interface holds its column metadata and a
 * default ToSqlDataRecord that copies its properties into a SqlDataRecord in column order. A plain
 * class implements each interface, so callers only set properties. One row type is a log entry
 * with sequence, level, text and date. The other is a package entry with a purl and optional
 * affected versions.
 */
using Privobex.Data;
using Microsoft.Data.SqlClient.Server;
using System;
using System.Data;

namespace Privobex.TelbeRo.Data;

public static class TableTypes
{
    public interface IScopedExecutionLogEntry : ITableValuedInput
    {
        /// <summary>
        /// Ordinals must match the Set calls below; length -1 declares varchar(max).
        /// </summary>
        private static readonly SqlMetaData[] metadata =
        [
            new("LogEntry_Sequence", SqlDbType.Int),
            new("LogEntry_Level", SqlDbType.Int),
            new("LogEntry_Text", SqlDbType.VarChar, -1),
            new("LogEntry_Date", SqlDbType.DateTime)
        ];
        int LogEntry_Sequence { get; }
        int LogEntry_Level { get; }
        string LogEntry_Text { get; }
        DateTime LogEntry_Date { get; }
        SqlDataRecord ITableValuedInput.ToSqlDataRecord()
        {
            var record = new SqlDataRecord(metadata);
            record.SetInt32(0, LogEntry_Sequence);
            record.SetInt32(1, LogEntry_Level);
            record.SetString(2, LogEntry_Text);
            record.SetDateTime(3, LogEntry_Date);
            return record;
        }
    }

    public class ScopedExecutionLogEntry : IScopedExecutionLogEntry
    {
        public int LogEntry_Sequence { get; set; }
        public int LogEntry_Level { get; set; }
        public required string LogEntry_Text { get; set; }
        public DateTime LogEntry_Date { get; set; }
    }

    public interface IVulnPackageEntry : ITableValuedInput
    {
        /// <summary>
        /// PUrl_Text is declared as varchar(200) and AffectedVersions_Text as varchar(max).
        /// </summary>
        private static readonly SqlMetaData[] metadata =
        [
            new("PUrl_Text", SqlDbType.VarChar, 200),
            new("AffectedVersions_Text", SqlDbType.VarChar, -1)
        ];
        string PUrl_Text { get; }
        string? AffectedVersions_Text { get; } 
        SqlDataRecord ITableValuedInput.ToSqlDataRecord()
        {
            var record = new SqlDataRecord(metadata);
            record.SetString(0, PUrl_Text);
            // A null version list is written as database NULL instead of being passed to
            // SetString.
            if (AffectedVersions_Text == null)
                record.SetDBNull(1);
            else
                record.SetString(1, AffectedVersions_Text);

            return record;
        }
    }

    public class VulnPackageEntry : IVulnPackageEntry
    {
        public required string PUrl_Text { get; set; }
        public string? AffectedVersions_Text { get; set; } 
    }
}
