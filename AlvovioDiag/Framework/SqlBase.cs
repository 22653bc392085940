namespace Alvovio.Diag.Framework {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// SqlBase is base class that contains disposal methods and base shared methods
    /// </summary>
    public class SqlBase : IDisposable {

        /// <summary>
        /// Shortened version of the SqlBase constructor with Dispose Boolean set to true.
        /// </summary>
        public SqlBase() {
            // Errors are not displayed unless a caller turns IsDisplayError on.
            IsDisplayError = false;
        }

        /// <summary>
        /// Deallocation of the SqlBase class to prevent resource leaks and the Dispose Boolean is set to true.
        /// </summary>
        /// <param name="db">Database object containing connection to database.</param>
        internal SqlBase(CommonDb db) : this() {
            this.Db = db;
            // An externally supplied db is never closed by this instance.
            _UsingAnotherDb = true;
        }

        /// <summary>The statement Used in the database execution</summary>
        public string StatementUsed { get; private set; }

        /// <summary>The database to be accessed</summary>
        public CommonDb Db {
            get { return _Db; }
            set {
                _Db = value;
                // Any assignment through Db marks the database as owned elsewhere, so Dispose will
                // not close it.
                _UsingAnotherDb = true;
            }
        }

        /// <summary>Standard Dispose pattern for deallocation of objects</summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>This virtual method is used to see if the has been disposed already</summary>
        /// <param name="disposing">Indicates if the database has been desposed</param>
        protected virtual void Dispose(bool disposing) {
            // Closes only a database this instance owns, and only once. _IsDisposed stops a second
            // Close.
            if (!_IsDisposed) {
                if (!_UsingAnotherDb && this.Db != null) {
                    this.Db.Close();
                }
            }
            _IsDisposed = true;
        }

        /// <summary>SqlBase objects have deallocation safety with call to Dispose(false)</summary>
        ~SqlBase() {
            Dispose(false);
        }

        /// <summary>Tests if the given table name is valid for the database.</summary>
        /// <param name="db">The db.</param>
        /// <param name="tableName">Name of table.</param>
        internal static bool IsValidTable(CommonDb db, string tableName) {
            return new SqlBase(db).IsValidTable(tableName);
        }

        /// <summary>Tests if the given table name is valid for the database.</summary>
        /// <param name="tableName">Name of table.</param>
        internal bool IsValidTable(string tableName) {
            return _Db.IsValidTable(tableName);
        }

        /// <summary>Escape a single-quote, converting it to two consecutive single-quotes.</summary>
        /// <param name="val">String to convert.</param>
        /// <returns>String the converted string.</returns>
        /// <exception cref="ArgumentNullException">If val is null.</exception>
        internal static string EscapeValues(string val) {
            string rval = val;
            // Doubling quotes lets the value sit inside a '...' literal. For example, O'Neil
            // becomes O''Neil, written out as 'O''Neil'.
            rval = rval.Replace("'", "''");
            return rval;
        }

        /// <summary>Returns a comma-delimited String, where each element is quoted and property escaped.</summary>
        /// <typeparam name="T">iterator parameter.</typeparam>
        /// <param name="values">Collection of items, such as array of Strings.</param>
        /// <returns>Comma delimited string.</returns>
        public static String EscapeValues<T>(ICollection<T> values) {
            StringBuilder strBld = new StringBuilder();
            // A null collection gives an empty string.
            if (values != null) {
                foreach (T value in values) {
                    // Each value is converted with ToString, escaped and quoted. For example, {a,
                    // b'c} gives 'a','b''c'.
                    SdStringBuilder.AppendDelimited(strBld, "'" + EscapeValues(value.ToString()) + "'", ",");
                }
            }
            return strBld.ToString();
        }

        /// <summary>Executes sql non scalar.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">String containing SQL to execute.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        internal static void ExecuteNonScalar(CommonDb db, string sql) {
            new SqlBase(db).ExecuteNonScalar(sql);
        }

        /// <summary>Executes a non-scalar insert.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">String containing the SQL.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        /// <returns>returns the last insert row id</returns>
        internal static long ExecuteNonScalarInsert(CommonDb db, string sql) {
            return new SqlBase(db).ExecuteNonScalarInsert(sql);
        }

        /// <summary>Executes a non-scalar presumably insert, update or delete.</summary>
        /// <param name="sql">String containing SQL to execute.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        internal void ExecuteNonScalar(string sql) {
            // The statement is recorded before it runs, so StatementUsed holds the failing SQL if
            // execution throws.
            this.StatementUsed = sql;
            _Db.ExecuteNonScalar(sql, IsDisplayError, 0);
        }

        /// <summary>Executes sql non scalar insert and returns the last insert row id.</summary>
        /// <param name="sql">String containing SQL.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        /// <returns>Returns the last insert row id </returns>
        internal long ExecuteNonScalarInsert(string sql) {
            this.StatementUsed = sql;
            _Db.ExecuteNonScalar(sql, IsDisplayError, 0);
            // Read right after the insert on the same connection. SQLite reports the most recent
            // insert on that connection, so another insert in between would change the id.
            return _Db.LastInsertRowId();
        }

        /// <summary>Executes the non-scalar with parameters.</summary>
        /// <param name="sql">String containing SQL to execute.</param>
        /// <param name="parameters">parameters where keys are the names and FieldValue stores value.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        internal void ExecuteNonScalar(string sql, List<KeyValuePair<string, FieldValue>> parameters) {
            this.StatementUsed = sql;
            // The field values travel as named parameters alongside the SQL text.
            this.Db.ExecuteNonScalar(sql, parameters, IsDisplayError, 0);
        }

        /// <summary>Executes a non-scalar insert with parameters and returns the last insert row id.</summary>
        /// <param name="sql">String containing SQL.</param>
        /// <param name="parameters">string containing the parameters.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        /// <returns>Returns last insert row id.</returns>
        internal long ExecuteNonScalarInsert(string sql, List<KeyValuePair<string, FieldValue>> parameters) {
            this.StatementUsed = sql;
            this.Db.ExecuteNonScalar(sql, parameters, IsDisplayError, 0);
            return _Db.LastInsertRowId();
        }

        /// <summary>Executes sql rows.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">String containing SQL.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        /// <returns>DataTable returning the rows</returns>
        internal static DataTable ExecuteRows(CommonDb db, string sql) {
            return new SqlBase(db).ExecuteRows(sql);
        }

        /// <summary>Executes the rows: returns one or more rows in a DataTable.</summary>
        /// <remarks>Does not support translations.</remarks>
        /// <param name="sql">Must return one or more rows, presumably with column header names.</param>
        /// <exception cref="DbException">If unsuccesful.</exception>
        internal DataTable ExecuteRows(string sql) {
            return ExecuteRows(sql, String.Empty);
        }

        /// <summary>Execute rows.</summary>
        /// <param name="db">CommonDb.</param>
        /// <param name="sql">Must return one or more rows, presumably with column header names.</param>
        /// <param name="isoLang">En langauge translation.</param>
        /// <returns>Returns DataTable containing rows.</returns>
        internal static DataTable ExecuteRows(CommonDb db, string sql, string isoLang) {
            return new SqlBase(db).ExecuteRows(sql, isoLang);
        }

        /// <summary>Execute rows.</summary>
        /// <param name="sql">Sql statement.</param>
        /// <param name="isoLang">Iso language.</param>
        /// <param name="dataTable">Datatable</param>
        /// <returns>Returns DataTable containing rows.</returns>
        internal DataTable ExecuteRows(string sql, string isoLang, DataTable dataTable = null) {
            // The rows are always read first. Translation follows only when isoLang is non-empty
            // and the database is a concrete Db with a file name.
            DataTable dt = Db.SqlDataTable(sql, "dt", IsDisplayError, dataTable);
            if (!String.IsNullOrEmpty(isoLang) && Db is Db) {
                // The language database is opened on the same file and disposed as soon as the
                // table has been translated.
                using (DbLang dbLang = new DbLang(((Db)Db).FileName, new ObjectName(this), true)) {
                    dbLang.SetLangText<DataTable>(dt, isoLang);
                }
            }
            return dt;
        }

        /// <summary>Executes sql scalar.</summary>
        /// <typeparam name="T">Returned value type</typeparam>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">String containing SQL.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        /// <returns>Value of returned value type</returns>
        internal static T ExecuteScalar<T>(CommonDb db, string sql) {
            return new SqlBase(db).ExecuteScalar<T>(sql);
        }

        /// <summary>Executes the scalar, returns a single value in a column. OK if zero rows are returned.
        /// </summary>
        /// <typeparam name="T">the type of object to return.</typeparam>
        /// <param name="sql">Must return a single value in a single column.
        /// <para>You probably either used a ORDER BY DESC or a LIMIT 1 to ensure only the first row of the results are returned.</para>
        /// </param>
        /// <exception cref="DbException">If unsuccesful.</exception>
        internal T ExecuteScalar<T>(string sql) {
            StatementUsed = sql;
            DbException exThrown = null;
            string s = null;
            // A missing database is reported through DisplayExceptionError and then thrown as a
            // DbException carrying the same message.
            if (_Db == null) {
                ArgumentNullException ane = new ArgumentNullException("SqlQueryT.ExecuteScalar.db", string.Format("Error: Null database for SQL query:\n{0}", sql));
                new DisplayExceptionError<ArgumentNullException>(ane, IsDisplayError);
                exThrown = new DbException(ane.Message, ane.InnerException);
                throw exThrown;
            }
            // A null or empty statement is handled the same way as a missing database.
            if (sql == null || sql.Length == 0) {
                ArgumentNullException ane = new ArgumentNullException("SqlQueryT.ExecuteScalar.sql", string.Format("Error: Null sql for SQL query"));
                new DisplayExceptionError<ArgumentNullException>(ane, IsDisplayError);
                exThrown = new DbException(ane.Message, ane.InnerException);
                throw exThrown;
            }
            // byte[] results take the blob path, since the string read below cannot carry binary
            // data.
            if (typeof(T) == typeof(byte[])) {
                return (T)Convert.ChangeType(_Db.ExecuteScalarBlob(sql, IsDisplayError, 0), typeof(T));
            }
            s = _Db.ExecuteScalar(sql, IsDisplayError, 0);
            // Enums are converted from their integer value when the text parses as Int32. Any
            // other text falls through to the general conversion.
            if (typeof(T).IsEnum) {
                int intValue = 0;
                // the call to SdConvert.ChangeType(sv.Value, sv.FieldType) will fail for the enum 'Enum.getUnderlyingTypeFieldType' from .Net 1.1 on:
                if (Int32.TryParse(s, out intValue)) {
                    return SdConvert.ChangeType<T>(intValue);
                }
            }
            return SdConvert.ChangeType<T>(s);
        }

        /// <summary>Returns true if one or more rows are returned from the SQL.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">String containing SQL.</param>
        /// <returns>true if rows are returned.</returns>
        internal static bool IsRowsReturned(CommonDb db, string sql) {
            return new SqlBase(db).IsRowsReturned(sql);
        }

        /// <summary>Returns true if one or more rows are returned from the SQL.</summary>
        /// <param name="sql">SQL select statement.</param>
        internal bool IsRowsReturned(string sql) {
            // RowCount returns 0 on error, so a failing query also reports no rows.
            if (RowCount(sql) > 0) {
                return true;
            }
            return false;
        }

        /// <summary>Returns the number of rows of a sql statement
        /// <para>Will work on any query that does not contain a LIMIT.</para>
        /// </summary>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">select sql.</param>
        internal static int RowCount(CommonDb db, string sql) {
            // The statement runs as a scalar, so it must produce the count itself, for example
            // SELECT count(*) FROM T.
            return new SqlBase(db).RowCount(sql);
        }

        /// <summary>Returns the number of rows of a sql statement
        /// <para>Will work on any query that does not contain a LIMIT. Returns zero on error.</para>
        /// </summary>
        /// <param name="sql">select sql.</param>
        internal int RowCount(string sql) {
            try {
                // Any error, including a non-numeric result, yields 0 instead of an exception.
                return ExecuteScalar<int>(sql);
            } catch (Exception ex) { }
            return 0;
        }

        /// <summary>
        /// Starts a transaction using IMMEDIATE to ensure the database is not locked by someone else.
        /// </summary>
        /// <param name="db">Database object containing connection to database.</param>
        internal static void TransactionBegin(CommonDb db) {
            new SqlBase(db).TransactionBegin();
        }

        /// <summary>
        /// Starts a transaction using IMMEDIATE to ensure the database is not locked by someone else.
        /// </summary>
        internal void TransactionBegin() {
            // A flag still set here means an earlier transaction was never ended or rolled back.
            // It is rolled back before anything else.
            if (_Db.IsTransactionInProgress) {
                // The rollback must come before the log write, because WriteStCmdLog opens its own
                // transaction on the same db. Rollback errors propagate from here, unlike in
                // TransactionReset.
                this.TransactionRollBack();
                string source = "SqlBase.TransactionBegin";
                string error = "TransactionRollBack due to IsTransactionInProgress == true";
                DebugLog.Current.Write(source, DebugLog.EntryType.Error, error);
                WriteStCmdLog(_Db.Source.Name, source, error);
                SendSilentPing(_Db.Source.Name, source, error);
            }
            // IMMEDIATE takes the SQLite write lock at BEGIN, so lock contention fails here rather
            // than at the first write.
            ExecuteNonScalar("BEGIN IMMEDIATE TRANSACTION");
            // The flag is set only after BEGIN succeeds. A failed BEGIN leaves it false.
            _Db.IsTransactionInProgress = true;
        }

        /// <summary>
        /// Ends a transaction to update the file.
        /// </summary>
        /// <param name="db">Database object containing connection to database.</param>
        internal static void TransactionEnd(CommonDb db) {
            new SqlBase(db).TransactionEnd();
        }

        /// <summary>
        /// Ends a transaction to update the file.
        /// </summary>
        internal void TransactionEnd() {
            // The flag is cleared before END runs, so it is already false if END throws.
            _Db.IsTransactionInProgress = false;
            ExecuteNonScalar("END TRANSACTION");
        }

        /// <summary>
        /// Rolls back an data change. This is usually configured in the transaction try catch block.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        internal static void TransactionRollBack(CommonDb db) {
            new SqlBase(db).TransactionRollBack();
        }

        /// <summary>
        /// Rolls back an data change. This is usually configured in the transaction try catch block.</summary>
        internal void TransactionRollBack() {
            // Cleared before ROLLBACK runs, as in TransactionEnd.
            _Db.IsTransactionInProgress = false;
            ExecuteNonScalar("ROLLBACK TRANSACTION");
        }

        /// <summary>
        /// Resets the current transaction(s).</summary>
        /// <param name="db">Database object containing connection to database.</param>
        internal static void TransactionReset(CommonDb db) {
            new SqlBase(db).TransactionReset();
        }

        /// <summary>Resets the current transaction(s).</summary>
        internal void TransactionReset() {
            if (_Db.IsTransactionInProgress) {
                try {
                    this.TransactionRollBack();
                } catch (Exception ex) { }
                string source = "SqlBase.TransactionReset";
                string error = "TransactionRollBack due to IsTransactionInProgress == true";
                DebugLog.Current.Write(source, DebugLog.EntryType.Error, error);
                WriteStCmdLog(_Db.Source.Name, source, error);
                SendSilentPing(_Db.Source.Name, source, error);
            }
        }

        /// <summary>
        /// Writes to the command log if possible.
        /// </summary>
        /// <param name="cmd">The command guid</param>
        /// <param name="source">The name of the method invoking this</param>
        /// <param name="logEntry">The error message</param>
        private void WriteStCmdLog(string cmd, string source, string logEntry) {
            // Logging happens only when the StCmdLog table exists. Every error is swallowed, so a
            // logging failure never replaces the original error.
            if (_Db.IsValidTable("StCmdLog")) {
                try {
                    Sql sql = new Sql(this.Db, "StCmdLog");
                    sql.AddField("Time_LTH", new FieldValue(DateTime.Now));
                    sql.AddField("CmdFGuid", cmd);
                    sql.AddField("Source_LTH", source);
                    sql.AddField("EntryType_LTH", "DbError");
                    sql.AddField("Entry_LTH", logEntry);
                    // The log row is written in its own transaction, begun and ended with
                    // Throw.Yes so that a failure skips the rest.
                    sql.TransactionBegin(DbException.Throw.Yes);
                    sql.Insert(DbException.Throw.Yes);
                    sql.TransactionEnd(DbException.Throw.Yes);
                } catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Sends a silent ping with the error message</summary>
        /// <param name="cmd">The command guid</param>
        /// <param name="source">The name of the method invoking this</param>
        /// <param name="error">The error message</param>
        private void SendSilentPing(string cmd, string source, string error) {
            // The entry assembly version and the culture language are attached to the telemetry
            // entry.
            EnttTelemetry entType = new EnttTelemetry("StDb", Version, source, cmd, null, Language);
            entType.addExtendedParameter("Db_Error", error, true);
            entType.postTelemetry(false);
        }

        /// <summary>The version number of the assembly being accessed</summary>
        private string Version {
            get {
                Assembly asm = Assembly.GetEntryAssembly();
                AssemblyName asmName = asm.GetName();
                return asmName.Version.ToString();
            }
        }

        /// <summary>The current culture language</summary>
        private string Language {
            // Uses the formatting culture (CurrentCulture), not the UI culture. The result is a
            // two-letter code such as "en".
            get { return Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName; }
        }

        /// <summary>The boolean to check if another database is being used</summary>
        private bool _UsingAnotherDb;

        /// <summary>The database being accessed</summary>
        private CommonDb _Db;

        /// <summary>The boolean to check if SqlBase has been disposed of</summary>
        private bool _IsDisposed;

        /// <summary>
        /// Only this class reads the flag. Derived and internal callers can only set it.
        /// </summary>
        internal bool IsDisplayError { private get; set; }
    }
}
