/*
 * Runs database work as commands sent through a native API server. The constructor creates one
 * server and runs an init command. Every later method builds a command info with a command type
 * and an optional parameter, runs a new DBAccessCommand against that shared server, and reads the
 * returned status. Construction must succeed before any other call. Open reports failure as false
 * and ExecuteRows as an empty table, while ExecuteScalar and ExecuteNonScalar throw using the
 * returned data as the message.
 */
using System;
using System.Data;

using Alvovio.Diag.Framework.NativeApi;
using Alvovio.Diag.Framework.NativeApi.Cmd;

namespace Alvovio.Diag.Framework
{
    public class DbAccess
    {
        /// <summary>
        /// Created once in the constructor and reused by every command; the methods do not check it
        /// for null, so they rely on the constructor having finished.
        /// </summary>
        private NativeApiServer _ApiServer;

        public DbAccess(bool Is64BitSystem)
        {
            // Default value until Run fills it through the ref parameter; its Status decides
            // success.
            DBAccessCommand.DBData rlt = default(DBAccessCommand.DBData);
            try
            {
                _ApiServer = new NativeApiServer(10000);

                DBAccessCommand.DBCommandInfo info = new DBAccessCommand.DBCommandInfo();
                info.CmdType = DBAccessCommand.DBCommand.DBINIT;
                (new DBAccessCommand()).Run(_ApiServer,
                                    info,
                                    ref rlt,
                                    30000);

                // When init fails, Data is cast to a string and thrown as the message, so no
                // instance is returned unless init succeeded.
                if (rlt.Status != DBAccessCommand.CmdStatus.SUCCESSFUL)
                {
                    throw new Exception((string)rlt.Data);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public Boolean Open(string Datasource, string DBName, string User, string Password)
        {
            DBAccessCommand.DBData rlt = default(DBAccessCommand.DBData);
            DBAccessCommand.DBCommandInfo info = new DBAccessCommand.DBCommandInfo();

            info.CmdType = DBAccessCommand.DBCommand.DBOPEN;
            // All four connection details travel together as one ConnectionInfo object in
            // Parameters.
            info.Parameters = new DBAccessCommand.ConnectionInfo(Datasource, DBName, User, Password);

            (new DBAccessCommand()).Run(_ApiServer,
                                    info,
                                    ref rlt,
                                    30000);

            // Failure is reported only as false; any error text in Data is dropped.
            return (rlt.Status == DBAccessCommand.CmdStatus.SUCCESSFUL);
        }

        public void Close()
        {
            DBAccessCommand.DBData rlt = default(DBAccessCommand.DBData);
            DBAccessCommand.DBCommandInfo info = new DBAccessCommand.DBCommandInfo();

            // No parameters are sent and the status is never read, so Close reports no failure to
            // the caller.
            info.CmdType = DBAccessCommand.DBCommand.DBCLOSE;

            (new DBAccessCommand()).Run(_ApiServer,
                                    info,
                                    ref rlt,
                                    30000);
        }

        public DataTable ExecuteRows(string sql)
        {
            DBAccessCommand.DBData rlt = default(DBAccessCommand.DBData);
            DBAccessCommand.DBCommandInfo info = new DBAccessCommand.DBCommandInfo();

            info.CmdType = DBAccessCommand.DBCommand.DBREADROWS;
            info.Parameters = sql;

            (new DBAccessCommand()).Run(_ApiServer,
                                    info,
                                    ref rlt,
                                    30000);

            // A failed query gives an empty DataTable instead of an exception, so callers cannot
            // tell a failure from a query that returned zero rows.
            return (rlt.Status == DBAccessCommand.CmdStatus.SUCCESSFUL) ? (DataTable)rlt.Data : new DataTable();
        }
        
        public string ExecuteScalar(string sql)
        {
            DBAccessCommand.DBData rlt = default(DBAccessCommand.DBData);
            DBAccessCommand.DBCommandInfo info = new DBAccessCommand.DBCommandInfo();

            info.CmdType = DBAccessCommand.DBCommand.DBREADSCALAR;
            info.Parameters = sql;

            (new DBAccessCommand()).Run(_ApiServer,
                                    info,
                                    ref rlt,
                                    30000);

            // Three outcomes: SUCCESSFUL returns Data cast to a string, NODATA returns null, and
            // any other status throws with Data as the message.
            if (rlt.Status == DBAccessCommand.CmdStatus.SUCCESSFUL)
            {
                return (string)rlt.Data;
            }
            else if (rlt.Status == DBAccessCommand.CmdStatus.NODATA)
            {
                return null;
            }
            throw new Exception((string)rlt.Data);
        }

        internal void ExecuteNonScalar(string sql)
        {
            DBAccessCommand.DBData rlt = default(DBAccessCommand.DBData);
            DBAccessCommand.DBCommandInfo info = new DBAccessCommand.DBCommandInfo();

            info.CmdType = DBAccessCommand.DBCommand.DBWRITE;
            info.Parameters = sql;

            (new DBAccessCommand()).Run(_ApiServer,
                                    info,
                                    ref rlt,
                                    30000);

            // Writes treat both SUCCESSFUL and NODATA as success; only other statuses throw.
            if (rlt.Status == DBAccessCommand.CmdStatus.SUCCESSFUL)
            {
                return;
            }
            else if (rlt.Status == DBAccessCommand.CmdStatus.NODATA)
            {
                return;
            }
            throw new Exception((string)rlt.Data);
        }

    }
}
