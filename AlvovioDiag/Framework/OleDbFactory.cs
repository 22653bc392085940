/*
 * Supplies OLE DB objects for CommonDb when the DBType is Access, with the provider fixed inside
 * the connection string.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;

namespace Alvovio.Diag.Framework
{
    public class OleDbFactory : IDbFactory
    {
        /// <summary>
        /// Only DataSource is used. DBName, user, password and read_only are ignored, so a
        /// read-only request still produces the same string.
        /// </summary>
        public string ConnectionString(string DataSource, string DBName = null, string user = null, string password = null, bool read_only = false)
        {
            String str = "Provider=Microsoft.ACE.OLEDB.12.0; Data Source = " + DataSource;
            return str;
        }

        public DbCommand CreateCommand()
        {
            return new OleDbCommand();
        }

        public DbConnection CreateConnection()
        {
            return new OleDbConnection();
        }

        public DbDataAdapter CreateDataAdaptor()
        {
            return new OleDbDataAdapter();
        }

        public DbParameter CreateParameter()
        {
            return new OleDbParameter();
        }

        public string GetValidTableQuery(string tablename)
        {
            return String.Format("Select * from user_tables where table_name = '{0}'", CommonDb.EscapeSqlLiteral(tablename));
        }

        /// <summary>
        /// No last-insert lookup is offered: every call throws, so CommonDb.LastInsertRowId cannot
        /// be used with this factory.
        /// </summary>
        public long GetLastInsertRowID(DbConnection conn)
        {
            throw new InvalidOperationException("LastInsertRowId operation not supported");
        }
    }
}
