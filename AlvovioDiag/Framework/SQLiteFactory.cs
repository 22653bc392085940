/*
 * Supplies System.Data.SQLite objects for CommonDb and builds SQLite connection strings and
 * queries.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;

namespace Alvovio.Diag.Framework
{
    public class SQLiteFactory : IDbFactory
    {
        /// <summary>
        /// Only DataSource and read_only are used. For example, "app.db" with read_only true gives
        /// "Data Source = app.db;Read Only=True".
        /// </summary>
        public string ConnectionString(string DataSource, string DBName = null, string user = null, string password = null, bool read_only = false)
        {
            String str = "Data Source = " + DataSource;
            if (read_only == true)
            {
                str += ";Read Only=True";
            }
            return str;
        }

        public DbCommand CreateCommand()
        {
            return new SQLiteCommand();
        }

        public DbConnection CreateConnection()
        {
            return new SQLiteConnection();
        }

        public DbDataAdapter CreateDataAdaptor()
        {
            return new SQLiteDataAdapter();
        }

        public DbParameter CreateParameter()
        {
            return new SQLiteParameter();
        }

        public string GetValidTableQuery(string tablename)
        {
            // sqlite_master lists tables, indexes, views and triggers alike, so any of them with
            // this name makes IsValidTable return true.
            String query = String.Format("SELECT name FROM sqlite_master WHERE name='{0}'", CommonDb.EscapeSqlLiteral(tablename));
            return query;
        }

        public long GetLastInsertRowID(DbConnection conn)
        {
            // LastInsertRowId is the rowid of the most recent successful insert on that
            // connection; any other connection type throws.
            if (conn is SQLiteConnection)
            {
                return ((SQLiteConnection)conn).LastInsertRowId;
            }
            else
            {
                throw new InvalidOperationException("LastInsertRowId operation not supported");
            }
        }
    }
}
