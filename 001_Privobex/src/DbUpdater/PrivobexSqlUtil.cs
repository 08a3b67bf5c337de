using System.Data.Common;

namespace Privobex.DbUpdater;

public static class PrivobexSqlUtil
{
    /// <summary>
    /// Adds Encrypt=false when the connection string does not say whether to encrypt, so servers
    /// without a certificate keep working; an explicit setting is kept.
    /// </summary>
    public static string EnsureRequireEncryptionDefaultsToFalse(string connectionString)
    {
        var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
        if (!builder.ContainsKey("Encrypt"))
            builder["Encrypt"] = "false";
        return builder.ConnectionString;
    }
}
