/*
 * Supplies SqlClient objects for CommonDb and builds connection strings with
 * SqlConnectionStringBuilder, so the builder handles quoting of values.
 */
using System;

using System.Data.Common;
using System.Data.SqlClient;

namespace Alvovio.Diag.Framework
{
    public class SqlServerFactory : IDbFactory
    {
        public string ConnectionString(string DataSource, string DBName = null, string user = null, string password = null, bool read_only = false)
        {
            SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
            builder.DataSource = DataSource;
            // A null DBName leaves InitialCatalog unset, so the server's default database for the
            // login applies.
            if (DBName != null)
                builder.InitialCatalog = DBName;
            // Integrated security is chosen only when both user and password are null. If just one
            // is given, the other becomes an empty string: a set user with a null password gives
            // an empty Password.
            if (user == null && password == null)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = user ?? "";
                builder.Password = password ?? "";
                builder.IntegratedSecurity = false;
            }          

            return builder.ConnectionString;
        }
        public DbCommand CreateCommand()
        {
            return new SqlCommand();
        }
        public DbConnection CreateConnection()
        {
            return new SqlConnection();
        }
        public DbDataAdapter CreateDataAdaptor()
        {
            return new SqlDataAdapter();
        }
        public DbParameter CreateParameter()
        {
            return new SqlParameter();
        }

        public string GetValidTableQuery(string tablename)
        {
            return String.Format("SELECT * FROM sys.tables where name= '{0}' ", CommonDb.EscapeSqlLiteral(tablename));
        }

        /// <summary>
        /// Always throws, so LastInsertRowId is not available for SQL Server through CommonDb.
        /// </summary>
        public long GetLastInsertRowID(DbConnection conn)
        {
            throw new InvalidOperationException("LastInsertRowId operation not supported");
        }
    }
}
