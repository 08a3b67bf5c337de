/*
 * Provides a SQL Server database context whose user name can be overridden per request and whose
 * connection string is normalized before use. Both members override base-class hooks.
 */
using System;
using Privobex.Data;
using Microsoft.Data.SqlClient;

namespace Privobex.TelbeRo.Data
{
    public class TelbeRoDatabaseContext : SqlServerDatabaseContext
    {
        public TelbeRoDatabaseContext()
        {
        }

        public TelbeRoDatabaseContext(bool keepConnection) : base(keepConnection)
        {
        }

        public override string UserName
        {
            get
            {
                // The user name comes from the current context's "dbctx-override" item. A missing
                // context, an empty value, or an ObjectDisposedException all fall through to the
                // fixed literal below.
                try
                {
                    if (Web.AhHttpContext.Current != null)
                    {
                        var userName = Web.AhHttpContext.Current.Items["dbctx-override"]?.ToString();
                        if (!string.IsNullOrEmpty(userName))
                            return userName;
                    }
                }
                catch (ObjectDisposedException)
                {
                }

                return "SYSTEN";
            }
        }

        protected override string GetConnectionString()
        {
            // The base value wins whenever it is non-null, even if it is empty. Otherwise the
            // TelbeRo configuration is used, and if both are null it throws.
            string cs = base.GetConnectionString()
                ?? Configuration.TelbeRoConfig.Config.ConnectionString
                ?? throw new InvalidOperationException("Database connection string not configured.");
            return ProcessConnectionString(cs);
        }

        private static string ProcessConnectionString(string connectionString)
        {
            connectionString = DbUpdater.PrivobexSqlUtil.EnsureRequireEncryptionDefaultsToFalse(connectionString);
            var builder = new SqlConnectionStringBuilder(connectionString);
            // This sets a floor, not a cap: a configured 200 becomes 1000, while 1500 is kept.
            if (builder.MaxPoolSize < 1000)
                builder.MaxPoolSize = 1000;
            return builder.ToString();
        }
    }
}
