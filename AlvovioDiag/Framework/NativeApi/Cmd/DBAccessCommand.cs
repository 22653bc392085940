using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Alvovio.Diag.Framework.NativeApi.Cmd
{
    /// <summary>
    /// Runs a database command on a NativeApiServer: initialize the database client, open or
    /// close the connection, read rows or a single value, or write. The server keeps the client
    /// and the open connection between commands.
    /// </summary>
    /// <remarks>
    /// The database is an Oracle database, reached through the Oracle client of the system
    /// (data provider System.Data.OracleClient, over the native OCI library).
    /// </remarks>
    public class DBAccessCommand
    {
        /// <summary>
        /// The invariant name of the data provider.
        /// </summary>
        private const string ProviderName = "System.Data.OracleClient";

        private const string FactoryItem = "DBAccessCommand.Factory";
        private const string ConnectionItem = "DBAccessCommand.Connection";

        public enum DBCommand
        {
            /// <summary>Loads the database client.</summary>
            DBINIT,
            /// <summary>Opens the connection; Parameters is a ConnectionInfo.</summary>
            DBOPEN,
            DBCLOSE,
            /// <summary>Runs a query; Parameters is the SQL, Data the DataTable of rows.</summary>
            DBREADROWS,
            /// <summary>Runs a query; Parameters is the SQL, Data the first column of the first row as a string.</summary>
            DBREADSCALAR,
            /// <summary>Runs a statement; Parameters is the SQL.</summary>
            DBWRITE
        }

        public enum CmdStatus
        {
            SUCCESSFUL,
            /// <summary>A scalar query found no value.</summary>
            NODATA,
            /// <summary>The command failed; Data is the message.</summary>
            FAILED
        }

        public class DBCommandInfo
        {
            public DBCommand CmdType;
            public object Parameters;
        }

        public struct DBData
        {
            public CmdStatus Status;
            public object Data;
        }

        public class ConnectionInfo
        {
            /// <param name="Datasource">The Oracle net service name or connect descriptor.</param>
            /// <param name="DBName">The database (SID) the data source connects to.</param>
            public ConnectionInfo(string Datasource, string DBName, string User, string Password)
            {
                this.Datasource = Datasource;
                this.DBName = DBName;
                this.User = User;
                this.Password = Password;
            }

            public string Datasource { get; private set; }
            public string DBName { get; private set; }
            public string User { get; private set; }
            public string Password { get; private set; }
        }

        /// <summary>
        /// Runs the command on the server and waits up to <paramref name="timeout"/>
        /// milliseconds for it.
        /// </summary>
        /// <param name="result">The status and data of the command; a failure, a time-out
        /// included, is FAILED with the message as Data.</param>
        public void Run(NativeApiServer server, DBCommandInfo info, ref DBData result, int timeout)
        {
            DBData data = new DBData();
            data.Status = CmdStatus.FAILED;

            try
            {
                if (!server.Run(delegate { data = Execute(server, info); }, timeout))
                {
                    data.Status = CmdStatus.FAILED;
                    data.Data = info.CmdType + " did not end within " + timeout + " ms.";
                }
            }
            catch (Exception e)
            {
                data.Status = CmdStatus.FAILED;
                data.Data = e.Message;
            }

            result = data;
        }

        /// <summary>
        /// Runs on the server thread.
        /// </summary>
        private static DBData Execute(NativeApiServer server, DBCommandInfo info)
        {
            DBData data = new DBData();
            data.Status = CmdStatus.SUCCESSFUL;

            switch (info.CmdType)
            {
                case DBCommand.DBINIT:
                    server.Items[FactoryItem] = DbProviderFactories.GetFactory(ProviderName);
                    break;

                case DBCommand.DBOPEN:
                    {
                        ConnectionInfo connection_info = (ConnectionInfo)info.Parameters;
                        DbProviderFactory factory = (DbProviderFactory)Item(server, FactoryItem, DBCommand.DBINIT);
                        Close(server);

                        DbConnectionStringBuilder builder = factory.CreateConnectionStringBuilder();
                        builder["Data Source"] = connection_info.Datasource;
                        builder["User ID"] = connection_info.User;
                        builder["Password"] = connection_info.Password;
                        // The connection is held open until DBCLOSE, so it is not pooled.
                        builder["Pooling"] = false;

                        DbConnection connection = factory.CreateConnection();
                        connection.ConnectionString = builder.ConnectionString;
                        connection.Open();
                        server.Items[ConnectionItem] = connection;
                    }
                    break;

                case DBCommand.DBCLOSE:
                    Close(server);
                    break;

                case DBCommand.DBREADROWS:
                    using (DbCommand command = CreateCommand(server, info))
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        DataTable table = new DataTable();
                        table.Load(reader);
                        data.Data = table;
                    }
                    break;

                case DBCommand.DBREADSCALAR:
                    using (DbCommand command = CreateCommand(server, info))
                    {
                        object value = command.ExecuteScalar();
                        if (value == null || value is DBNull)
                            data.Status = CmdStatus.NODATA;
                        else
                            data.Data = Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    break;

                case DBCommand.DBWRITE:
                    using (DbCommand command = CreateCommand(server, info))
                    {
                        command.ExecuteNonQuery();
                    }
                    break;

                default:
                    throw new ArgumentException("Unknown database command " + info.CmdType + ".");
            }

            return data;
        }

        private static DbCommand CreateCommand(NativeApiServer server, DBCommandInfo info)
        {
            DbConnection connection = (DbConnection)Item(server, ConnectionItem, DBCommand.DBOPEN);
            DbCommand command = connection.CreateCommand();
            command.CommandText = (string)info.Parameters;
            return command;
        }

        /// <summary>
        /// Gets what an earlier command left on the server.
        /// </summary>
        /// <exception cref="InvalidOperationException">That command has not run.</exception>
        private static object Item(NativeApiServer server, string name, DBCommand earlier)
        {
            object item;
            if (!server.Items.TryGetValue(name, out item))
                throw new InvalidOperationException(earlier + " must run first.");
            return item;
        }

        private static void Close(NativeApiServer server)
        {
            object connection;
            if (server.Items.TryGetValue(ConnectionItem, out connection))
            {
                server.Items.Remove(ConnectionItem);
                ((DbConnection)connection).Dispose();
            }
        }
    }
}
