namespace Alvovio.Diag.Framework {
    using Alvovio.Diag.Framework.MovedToApp;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// <para>
    /// Wrapper description for  SQL. 
    /// (SQLIte is an in-process library that implements a self-contained, 
    /// server-less, zero-configuration, transactional SQL database engine.)
    /// --	Since it is an excellent SQL database but is often used to store only data within the
    /// SCP Database it is wrapped into a SCP Database with specialized Field Value Pair technology.
    /// It adds multi language support, Applications can be offered in the language of
    /// the end user rather than the developer of the product./n
    /// --	Supports multi language tables, where each field value pair
    /// can be stored in a different language.
    /// </para>
    /// </summary>
    public class Sql : SqlInst {

        /// <summary>Operators under the names the script commands use.</summary>
        public const SqlWhere.Operator EQUALS_OP = SqlWhere.Operator.Equal;
        public const SqlWhere.Operator NOT_EQUALS_OP = SqlWhere.Operator.NotEqual;

        /// <summary>
        /// Shortened version of the sqlBase contructor deferring
        /// the database usage at a later point in time.
        /// </summary>
        public Sql() : base() { }

        /// <summary>
        /// Creates a connection with the given Db object and enables the
        /// programmer to send a query to the Db object.
        /// Typically this is used when the one database is accessed multiple times
        /// ie. TransactionBegin and TransactionEnd
        ///
        /// When Db object is given this object is supressed from deallocating
        /// the Db object as " this instance is using another database. this instance will not deallocate it.
        ///
        /// </summary>
        /// <param name="db">CommonDb object used by SqlBase</param>
        public Sql(CommonDb db) : base(db) { }

        /// <summary>Constructor passing table name.
        /// </summary>
        /// <param name="db">Database object to use.</param>
        /// <param name="tableName">Table name.</param>
        public Sql(CommonDb db, string tableName) : base(db, tableName) {
        }

        /// <summary>Gets or sets the fields not displayed.</summary>
        /// <value>The fields not displayed.</value>
        public new List<string> FieldsNotDisplayed {
            // Re-declared so the setter, which is internal on the base, is public on Sql.
            get { return base.FieldsNotDisplayed; }
            set { base.FieldsNotDisplayed = value; }
        }

        #region public string functions

        /// <summary>Adds a field, delimited by FieldDelim.
        /// <para>approvedText is true.</para>
        /// </summary>
        /// <param name="fieldName">name of field to add.</param>
        /// <param name="fieldValue">text of field to add.</param>
        public void AddField(string fieldName, string fieldValue) {
            AddField(fieldName, new FieldValue(fieldValue));
        }

        /// <summary>
        /// <para>Adds the field names.</para>
        /// </summary>
        /// <param name="fieldNames">Array of field names. Null item(s) not allowed.</param>
        public new void AddFields(params string[] fieldNames) {
            // Re-declared to make the internal base overload public.
            base.AddFields(fieldNames);
        }
        #endregion

        #region public static string functions

        /// <summary>Executes sql non scalar.</summary>
        /// <param name="db">Database object</param>
        /// <param name="sql">String containing SQL statement to execute</param>
        /// <exception cref="DbException">If unsuccesful.</exception>
        public static void ExecuteNonScalar(CommonDb db, string sql) {
            // The static helpers build a temporary SqlBase around the caller's db. That
            // constructor marks the db as owned elsewhere, so the temporary never closes it.
            SqlBase.ExecuteNonScalar(db, sql);
        }

        /// <summary>Executes a non-scalar insert.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">String containing SQL to execute.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        /// <returns>returns the last insert row id</returns>
        public static long ExecuteNonScalarInsert(CommonDb db, string sql) {
            return SqlBase.ExecuteNonScalarInsert(db, sql);
        }

        /// <summary>Executes sql returning the rows in a DataTable.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">String containing SQL.</param>
        /// <param name="throwException">throws if an error is encountered rather than returning DataTable with zero rows and columns.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        public static DataTable ExecuteRows(CommonDb db, string sql, DbException.Throw throwException = DbException.Throw.Yes) {
            // With Throw.Yes, exceptions reach the caller.
            if (throwException == DbException.Throw.Yes) {
                return SqlBase.ExecuteRows(db, sql);
            }
            // With Throw.No, every exception is swallowed. The result is then a DataTable with no
            // columns and no rows, the same shape an empty result could have.
            try {
                return SqlBase.ExecuteRows(db, sql);
            } catch (Exception) {
            }
            return new DataTable();
        }

        /// <summary>Executes sql scalar.</summary>
        /// <typeparam name="T">Returned value type</typeparam>
        /// <param name="db">Database object containing connection to database.</param>
        /// <param name="sql">String containing SQL.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        public static new T ExecuteScalar<T>(CommonDb db, string sql) {
            // "static new" hides the internal SqlBase member with a public one of the same
            // signature.
            return SqlBase.ExecuteScalar<T>(db, sql);
        }

        /// <summary>Tests if the given table name is valid for the database.</summary>
        /// <param name="db">The db.</param>
        /// <param name="table">Name of table.</param>
        public static new bool IsValidTable(CommonDb db, string table) {
            return SqlBase.IsValidTable(db, table);
        }

        /// <summary>Starts a transaction.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        public static new void TransactionBegin(CommonDb db) {
            // If the db is already flagged as in a transaction, that transaction is rolled back,
            // logged and reported before the new one begins.
            SqlBase.TransactionBegin(db);
        }

        /// <summary>Ends a transaction.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        public static new void TransactionEnd(CommonDb db) {
            SqlBase.TransactionEnd(db);
        }

        /// <summary>Resets the current transaction(s).</summary>
        /// <param name="db">Database object containing connection to database.</param>
        public static new void TransactionReset(CommonDb db) {
            // Rollback errors are swallowed here. The reset is still logged and reported.
            SqlBase.TransactionReset(db);
        }

        /// <summary>Rolls back the current transaction.</summary>
        /// <param name="db">Database object containing connection to database.</param>
        public static new void TransactionRollBack(CommonDb db) {
            // Clears the db's transaction flag before issuing the rollback.
            SqlBase.TransactionRollBack(db);
        }
        #endregion

    }

    /// <summary>Generic version of Sql/SqlInst, where the table name is defined by <see cref="Table"/> descendants.
    /// </summary>
    /// <typeparam name="T">TableInst.</typeparam>
    public class Sql<T> : SqlInst where T : Table {

        /// <summary>Constructor passing database.</summary>
        /// <param name="db">Database to use.</param>
        public Sql(CommonDb db) : base(db, Table.GetTableName<T>()) {
        }
    }
}
