/*
 * Wraps one ADO.NET connection behind a provider factory picked from DBType, so the same calls
 * serve SQLite, OLE DB and SQL Server. A caller sets DataSource, DbName, UserName and Password,
 * and then calls Open. It runs text SQL through the execute and table methods on the shared
 * connection field, then calls Close, which disposes the connection and drops it. Provider
 * DbExceptions are logged through DebugLog and rethrown wrapped in the framework's DbException.
 * Most InvalidOperationExceptions are retried by the method calling itself after a short sleep.
 * The parameterless constructor sets no factory, so CopyFrom or OpenMSSQLWithConnectString must
 * supply one before Open or any execute call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Contains common methods to handle Databse Components with all flavors of Database.
    /// Supports SQL Server, SQLite and Access.
    /// </summary>
    public class CommonDb
    {
        /// <summary>
        /// Upper bound on errLoop, the retry depth for InvalidOperationException. Each retry is a
        /// nested call, so a failure that lasts through all of them stacks up to 2000 frames and
        /// sleeps at least 2000 × 3 ms = 6 seconds in total.
        /// </summary>
        private const int MAX_LOCKED_DB = 2000;
        /// <summary>
        /// Milliseconds passed to Thread.Sleep before each retry.
        /// </summary>
        private const int MAX_LOCKED_DB_PAUSE = 3;
        /// <summary>
        /// Supplies connections, commands, adapters, parameters and dialect-specific queries. It is
        /// null after the parameterless constructor, or when GetFactory gets a DBType it does not
        /// list.
        /// </summary>
        private IDbFactory m_factory;

        /// <summary>
        /// The one connection every execute method uses. CopyFrom can make two instances hold the
        /// same object, so closing either one closes it for both.
        /// </summary>
        private DbConnection m_ConnDB;
        internal bool IsTransactionInProgress = false;

        private IDbFactory GetFactory(DBType type)
        {
            switch (type)
            {
                case DBType.SQLite:
                    return new SQLiteFactory();
                case DBType.Access:
                    return new OleDbFactory();
                case DBType.SQLServer:
                    return new SqlServerFactory();
                default:
                    // An unlisted DBType yields no factory, and the first call that needs one then
                    // throws NullReferenceException.
                    return null;
            }
        }

        /// <summary>
        /// Set by the constructors and replaced by OpenMSSQLWithConnectString; Db.ForceClose
        /// records its Name.
        /// </summary>
        public ObjectName Source { get; private set; }

        public string DbName
        {
            get; set;
        }

        public string DataSource
        {
            get; set;
        }

        public string UserName
        {
            get; set;
        }

        public string Password
        {
            get; set;
        }

        /// <summary>
        /// Reports Closed whenever no connection object exists, which is the case before the first
        /// Open and after Close.
        /// </summary>
        public ConnectionState State
        {
            get { if (m_ConnDB != null) { return m_ConnDB.State; } return ConnectionState.Closed; }
        }

        /// <summary>
        /// Starts with a new default ObjectName as Source; the connection object itself is only
        /// created on the first Open.
        /// </summary>
        public CommonDb(DBType type)
        {
            Source = new ObjectName();
            m_factory = GetFactory(type);          
        }

        public CommonDb(DBType type, ObjectName source)
        {
            Source = source;
            m_factory = GetFactory(type);
        }
        /// <summary>
        /// Leaves Source null as well as the factory. Of the members here, only
        /// OpenMSSQLWithConnectString sets both afterwards, while CopyFrom sets only the factory.
        /// </summary>
        public CommonDb()
        {
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a quoted SQL literal.
        /// </summary>
        internal static string EscapeSqlLiteral(string value)
        {
            // Example: it's becomes it''s, which reads back as one quote inside '...'. A null
            // value passes through as null rather than throwing.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the connection string with any password replaced, for logging.
        /// </summary>
        private static string HidePassword(string connectionString)
        {
            // The provider-neutral builder accepts any keyword layout, and its key check ignores
            // case, so Password, Pwd and PASSWORD are all masked. A string the builder cannot
            // parse yields an empty string, so none of it reaches the log.
            try
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = connectionString;
                foreach (string key in new[] { "Password", "Pwd" })
                {
                    if (builder.ContainsKey(key))
                    {
                        builder[key] = "*****";
                    }
                }
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                return "";
            }
        }

        /// <summary>
        /// opens specific db
        /// </summary>
        public virtual void Open(bool read_only = false)
        {
            try
            {
                // The connection object is created once and reused; only its connection string is
                // rebuilt from the current properties on each call.
                if (m_ConnDB == null)
                {
                    m_ConnDB = m_factory.CreateConnection();
                }

                String ConnectionString = m_factory.ConnectionString(DataSource, DbName, UserName, Password, read_only);

                m_ConnDB.ConnectionString = ConnectionString;

                if (m_ConnDB.State != ConnectionState.Open)
                {
                    m_ConnDB.Open();
                }
                DebugLog.Current.Write("Db.Open", DebugLog.EntryType.InfoSummary,
                    String.Format("Source: {0}, Database opened.",
                    DbName));

            }
            catch (System.Data.Common.DbException e)
            {
                DebugLog.Current.Write("Db.Open", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, DbException: {1}",
                    DbName, e.Message));
                // On a provider failure the connection is closed before the original exception is
                // rethrown, so State reads Closed for the caller.
                m_ConnDB.Close();
                throw e;
            }
        }

        public virtual void OpenMSSQLWithConnectString(string dbConnectString)
        {
            // Whatever DBType the constructor got, this resets Source and switches the factory to
            // SQL Server. It then uses the caller's connection string as it is, instead of
            // building one from the properties.
            Source = new ObjectName();
            m_factory = GetFactory(DBType.SQLServer);

            try
            {
                if (m_ConnDB == null)
                {
                    m_ConnDB = m_factory.CreateConnection();
                }

                DbParameter parameter = m_factory.CreateParameter();
                parameter.ParameterName = m_ConnDB.ConnectionString = dbConnectString;

                if (m_ConnDB.State != ConnectionState.Open)
                {
                    m_ConnDB.Open();
                }
                // Both log paths pass the connection string through HidePassword, so a Password or
                // Pwd value is not written out.
                DebugLog.Current.Write("Db.OpenbyConnectString", DebugLog.EntryType.InfoSummary,
                    String.Format("ConnectionString: {0}, Database opened.",
                    HidePassword(m_ConnDB.ConnectionString)));

            }
            catch (System.Data.Common.DbException e)
            {
                DebugLog.Current.Write("Db.OpenbyConnectString", DebugLog.EntryType.Error,
                    string.Format("ConnectionString: {0}, DbException: {1}",
                    HidePassword(m_ConnDB.ConnectionString), e.Message));
                m_ConnDB.Close();
                throw e;
            }
        }
        /// <summary>
        /// opens specific db
        /// </summary>
        public virtual void Open(string DataSource, string DBName, string username, string password)
        {
            // The values are stored on the properties, so a later Open(bool) call reconnects with
            // the same settings.
            this.DataSource = DataSource;
            this.DbName = DBName;
            this.UserName = username;
            this.Password = password;

            this.Open(false);
        }

        /// <summary>
        /// Closes and disposes the connection and drops the reference, so State reads Closed and
        /// the next Open creates a new connection.
        /// </summary>
        public void Close()
        {
            if (m_ConnDB != null)
            {
                m_ConnDB.Close();
                m_ConnDB.Dispose();
                m_ConnDB = null;
            }
        }
        /// <summary>
        /// Returns the first column of the first row as text. A null result stays null, and
        /// DBNull.Value becomes an empty string through ToString. errLoop counts the retries
        /// already made.
        /// </summary>
        internal String ExecuteScalar(String sql, bool isDisplayError, int errLoop)
        {
            String retstr = null;
            try
            {
                DbCommand command = m_factory.CreateCommand();
                command.Connection = m_ConnDB;
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                Object retobj = command.ExecuteScalar();
                if (retobj == null)
                {
                    retstr = null;
                }
                else
                {
                    retstr = retobj.ToString();
                }
            }
            catch (System.Data.Common.DbException e)
            {
                DebugLog.Current.Write("Db.ExecuteScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, DBException: {2}",
                    DbName, sql, e.Message));
                // The wrapper keeps the message and the provider exception's own InnerException,
                // not the provider exception itself, so callers see only the framework type.
                DbException exDb = new DbException(e.Message, e.InnerException);
                throw exDb;
            }
            catch (OverflowException e)
            {
                DebugLog.Current.Write("Db.ExecuteScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, OverflowException: {2}",
                    DbName, sql, e.Message));
                throw e;
            }
            catch (NullReferenceException e)
            {
                DebugLog.Current.Write("Db.ExecuteScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, NullReferenceException: {2}",
                    DbName, sql, e.Message));
                throw e;
            }
            catch (System.InvalidOperationException e)
            {
                // A message of exactly "Database is not open" is logged and rethrown at once. Any
                // other InvalidOperationException is retried after a 3 ms pause with errLoop + 1.
                // Once errLoop reaches 2000, it is rethrown if isDisplayError is set; otherwise
                // nothing is logged and the method returns null. Example: a condition that clears
                // after ten retries returns the tenth nested call's result.
                if (e.Message.CompareTo("Database is not open") == 0)
                {
                    DebugLog.Current.Write("Db.ExecuteScalar", DebugLog.EntryType.Error,
                        string.Format("Source: {0}, Sql: {1}, InvalidOperationException: {2}",
                        DbName, sql, e.Message));
                    throw e;
                }
                else if (errLoop < MAX_LOCKED_DB)
                {
                    System.Threading.Thread.Sleep(MAX_LOCKED_DB_PAUSE);
                    retstr = ExecuteScalar(sql, isDisplayError, errLoop + 1);
                }
                else if (isDisplayError)
                {
                    DebugLog.Current.Write("Db.ExecuteScalar", DebugLog.EntryType.Error,
                        string.Format("Source: {0}, Sql: {1}, isDisplayError == true",
                       DbName, sql));
                    throw e;
                }
            };
            return retstr;
        }
        /// <summary>
        /// Follows ExecuteScalar's flow, but hands the raw scalar to SdConvert.ChangeType with a
        /// null byte array as the second argument and returns that result. When retries run out and
        /// isDisplayError is false, it returns null.
        /// </summary>
        internal byte[] ExecuteScalarBlob(String sql, bool isDisplayError, int errLoop)
        {
            byte[] retValue = null;
            try
            {
                DbCommand command = m_factory.CreateCommand();
                command.Connection = m_ConnDB;
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                retValue = SdConvert.ChangeType(command.ExecuteScalar(), (byte[])null);
            }
            catch (System.Data.Common.DbException e)
            {
                DebugLog.Current.Write("Db.ExecuteScalarBlob", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, DbException: {2}",
                    DbName, sql, e.Message));
                DbException exDb = new DbException(e.Message, e.InnerException);
                throw exDb;
            }
            catch (OverflowException e)
            {
                DebugLog.Current.Write("Db.ExecuteScalarBlob", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, OverflowException: {2}",
                    DbName, sql, e.Message));
                throw e;
            }
            catch (NullReferenceException e)
            {
                DebugLog.Current.Write("Db.ExecuteScalarBlob", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, NullReferenceException: {2}",
                    DbName, sql, e.Message));
                throw e;
            }
            catch (System.InvalidOperationException e)
            {
                if (e.Message.CompareTo("Database is not open") == 0)
                {
                    DebugLog.Current.Write("Db.ExecuteScalarBlob", DebugLog.EntryType.Error,
                        string.Format("Source: {0}, Sql: {1}, InvalidOperationException: {2}",
                        DbName, sql, e.Message));
                    throw e;
                }
                else if (errLoop < MAX_LOCKED_DB)
                {
                    System.Threading.Thread.Sleep(MAX_LOCKED_DB_PAUSE);
                    retValue = ExecuteScalarBlob(sql, isDisplayError, errLoop + 1);
                }
                else if (isDisplayError)
                {
                    DebugLog.Current.Write("Db.ExecuteScalarBlob", DebugLog.EntryType.Error,
                        string.Format("Source: {0}, Sql: {1}, isDisplayError == true",
                        DbName, sql));
                    throw e;
                }
            };
            return retValue;
        }

        /// <summary>
        /// Runs a statement for its side effects. Unlike the scalar methods, it always logs and
        /// rethrows when retries run out or the message is "Database is not open". isDisplayError
        /// is only passed on to the nested calls.
        /// </summary>
        internal void ExecuteNonScalar(String sql, bool isDisplayError, int errLoop)
        {
            try
            {
                DbCommand command = m_factory.CreateCommand();
                command.Connection = m_ConnDB;
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.ExecuteNonQuery();
            }
            catch (System.Data.Common.DbException e)
            {
                DebugLog.Current.Write("Db.ExecuteNonScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, DbException: {2}",
                    DbName, sql, e.Message));
                DbException exDb = new DbException(e.Message, e.InnerException);
                throw exDb;
            }
            catch (System.InvalidOperationException e)
            {
                if (errLoop < MAX_LOCKED_DB && e.Message != "Database is not open")
                {
                    System.Threading.Thread.Sleep(MAX_LOCKED_DB_PAUSE);
                    ExecuteNonScalar(sql, isDisplayError, errLoop + 1);
                }
                else
                {
                    DebugLog.Current.Write("Db.ExecuteNonScalar", DebugLog.EntryType.Error,
                        string.Format("Source: {0}, Sql: {1}, InvalidOperationException: {2}",
                        DbName, sql, e.Message));
                    throw e;
                }
            }
            catch (System.StackOverflowException e)
            {
                DebugLog.Current.Write("Db.ExecuteNonScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, StackOverflowException: {2}",
                    DbName, sql, e.Message));
                throw e;
            }
            catch (System.NullReferenceException e)
            {
                DebugLog.Current.Write("Db.ExecuteNonScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, NullReferenceException: {2}",
                    DbName, sql, e.Message));
                throw e;
            };
        }

        /// <summary>
        /// Builds one provider parameter named from FieldValue.ParamName; a ValueType not in the
        /// switch keeps the provider's default DbType. A SizeBytes of 0 or more sets Size, so -1
        /// leaves it unset while 0 sets it to 0.
        /// </summary>
        private DbParameter MakeDbParameter(FieldValue value)
        {
            DbParameter parameter = m_factory.CreateParameter();
            parameter.ParameterName = value.ParamName;

            switch (value.Type)
            {
                case FieldValue.ValueType.Blob:
                    parameter.DbType = DbType.Binary;
                    break;
                case FieldValue.ValueType.Bool:
                    parameter.DbType = DbType.Boolean;
                    break;
                case FieldValue.ValueType.DateTime:
                    parameter.DbType = DbType.DateTime;
                    break;
                case FieldValue.ValueType.Int32:
                    parameter.DbType = DbType.Int32;
                    break;
                case FieldValue.ValueType.Int64:
                    parameter.DbType = DbType.Int64;
                    break;
                case FieldValue.ValueType.String:
                    parameter.DbType = DbType.String;
                    break;
            }

            if (value.SizeBytes >= 0)
            {
                parameter.Size = value.SizeBytes;
            }
            parameter.Value = value.Value;
            return parameter;
        }

        /// <summary>
        /// Binds each non-null FieldValue as a parameter; the pair keys are not read, so names come
        /// only from ParamName. Unlike the plain overload, every InvalidOperationException is
        /// retried, including "Database is not open". Once errLoop reaches 2000 the exception is
        /// logged and rethrown.
        /// </summary>
        internal void ExecuteNonScalar(String sql, List<KeyValuePair<string, FieldValue>> parameters, bool isDisplayError,
            int errLoop)
        {
            try
            {
                DbCommand command = m_factory.CreateCommand();
                command.Connection = m_ConnDB;
                command.CommandText = sql;
                command.CommandType = CommandType.Text;

                foreach (KeyValuePair<string, FieldValue> kp in parameters)
                {
                    if (kp.Value != null) command.Parameters.Add(MakeDbParameter(kp.Value));
                }
  
                command.ExecuteNonQuery();
            }
            catch (System.Data.Common.DbException e)
            {
                DebugLog.Current.Write("Db.ExecuteNonScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, DbException: {2}",
                    DbName, sql, e.Message));
                DbException exDb = new DbException(e.Message, e.InnerException);
                throw exDb;
            }
            catch (System.InvalidOperationException e)
            {
                if (errLoop < MAX_LOCKED_DB)
                {
                    System.Threading.Thread.Sleep(MAX_LOCKED_DB_PAUSE);
                    ExecuteNonScalar(sql, parameters, isDisplayError, errLoop + 1);
                }
                else
                {
                    DebugLog.Current.Write("Db.ExecuteNonScalar", DebugLog.EntryType.Error,
                        string.Format("Source: {0}, Sql: {1}, InvalidOperationException: {2}",
                        DbName, sql, e.Message));
                    throw e;
                }
            }
            catch (System.StackOverflowException e)
            {
                DebugLog.Current.Write("Db.ExecuteNonScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, StackOverflowException: {2}",
                    DbName, sql, e.Message));
                throw e;
            }
            catch (System.NullReferenceException e)
            {
                DebugLog.Current.Write("Db.ExecuteNonScalar", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, NullReferenceException: {2}",
                    DbName, sql, e.Message));
                throw e;
            };
        }

        /// <summary>
        /// Fills a table with the query result. With no dataTable, a new one is named tableName, or
        /// "dt" when that is null or empty. A passed table keeps its name, has its rows cleared and
        /// is returned filled. InvalidOperationException is not caught here, so it gets no retry.
        /// </summary>
        internal DataTable SqlDataTable(String sql, String tableName, bool isDisplayError,
            DataTable dataTable = null)
        {
            try
            {
                DbDataAdapter adapter = m_factory.CreateDataAdaptor();
                adapter.SelectCommand = m_factory.CreateCommand();
                adapter.SelectCommand.CommandText = sql;
                adapter.SelectCommand.CommandType = CommandType.Text;
                adapter.SelectCommand.Connection = m_ConnDB;
                if (String.IsNullOrEmpty(tableName))
                {
                    tableName = "dt";
                }

                DataTable dt;
                if (dataTable != null)
                {
                    dt = dataTable;
                    dt.Clear();
                }
                else
                {
                    dt = new DataTable(tableName);
                }

                // Fill opens a closed connection for the duration of the call and closes it again
                // afterwards, leaving State as it was.
                adapter.Fill(dt);

                return dt;
            }
            catch (System.Data.Common.DbException e)
            {
                DebugLog.Current.Write("Db.SqlDataTable", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, DbException: {2}",
                    DbName, sql, e.Message));
                DbException exDb = new DbException(e.Message, e.InnerException);
                throw exDb;
            }
            catch (OverflowException e)
            {
                DebugLog.Current.Write("Db.SqlDataTable", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, OverflowException: {2}",
                    DbName, sql, e.Message));
                throw e;
            }
            catch (NullReferenceException e)
            {
                DebugLog.Current.Write("Db.SqlDataTable", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, NullReferenceException: {2}",
                    DbName, sql, e.Message));
                throw e;
            };
        }

        /// <summary>
        /// Returns an open reader that the caller owns and must dispose, bound to the shared
        /// connection. Only NullReferenceException is logged; other failures propagate unlogged.
        /// </summary>
        internal DbDataReader ExecuteReader(String sql)
        {
            try
            {
                DbCommand command = m_factory.CreateCommand();
                command.CommandText = sql;
                command.Connection = m_ConnDB;
                command.CommandType = CommandType.Text;
                return command.ExecuteReader();
            }
            catch (NullReferenceException e)
            {
                DebugLog.Current.Write("Db.ExecuteReader", DebugLog.EntryType.Error,
                    string.Format("Source: {0}, Sql: {1}, NullReferenceException: {2}",
                    DbName, sql, e.Message));
                throw e;
            };
        }

        /// <summary>
        /// Shares db's connection object rather than opening a new one, and builds a fresh factory
        /// for type. Source and the connection properties are not copied.
        /// </summary>
        internal void CopyFrom(CommonDb db, DBType type)
        {
            m_ConnDB = db.m_ConnDB;
            m_factory = GetFactory(type);
        }

        /// <summary>
        /// determines whether a table exists or not.
        /// </summary>
        /// <param name="table">name of the table in question</param>
        /// <returns>True, if the table name is a valid table; otherwise, False</returns>
        public bool IsValidTable(string table)
        {
            try
            {
                // Any failure, such as a missing connection or a query the provider rejects, is
                // reported as false.
                // The reader is disposed so its statement does not keep the file locked for writers
                // on other connections after this Db is closed.
                using (DbDataReader result = ExecuteReader(m_factory.GetValidTableQuery(table)))
                {
                    // HasRows is true as soon as the dialect query returns any row; the row
                    // contents are not checked.
                    if (result.HasRows)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Only the SQLite factory returns a value, taken from the connection; the OLE DB and SQL
        /// Server factories throw InvalidOperationException.
        /// </summary>
        internal long LastInsertRowId()
        {
            return m_factory.GetLastInsertRowID(m_ConnDB);
        }
    }
}
