namespace Alvovio.Diag.Framework {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;

    /// <summary>Wrapper description for standard SQL statements. This class is designed
    /// to simplify sql statements by the client. Mainly just builds up a
    /// select and / or insert statement</summary>
    public class SqlInst : SqlBase {

        /// <summary>
        /// Shortened version of the sqlBase contructor deferring
        /// the database usage at a later point in time.
        /// </summary>
        public SqlInst() : base() {
            // Where and the three lists start empty and non-null. FieldsNotDisplayed and TableName
            // stay null until set.
            Init();
        }

        /// <summary>
        /// Creates a connection with the given Db object and enables the
        /// programmer to send a query to the Db object.
        /// Typically this is used when the one database is accessed multiple times
        /// ie. TransactionBegin and TransactionEnd
        /// </summary>
        /// <param name="db">CommonDb object used by SqlBase</param>
        public SqlInst(CommonDb db) : base(db) {
            Init();
        }

        /// <summary>Initializes an Sql object for the given table.
        /// </summary>
        /// <param name="db">Db object to select and modify the squery as requested by the Sql client.</param>
        /// <param name="tableName">table name to use in from clause.</param>
        public SqlInst(CommonDb db, string tableName) : base(db) {
            Init();
            // Init runs first, so the lists exist before the table name is stored.
            TableName = tableName;
        }

        /// <summary>
        /// initiates the object with a clean list of sql statements
        /// </summary>
        private void Init() {
            Where = new SqlWhere();
            AllFieldList = new List<string>();
            JoinList = new List<string>();
            OrderByList = new List<string>();
        }

        /// <summary>Sets the field names and values for a insert or update.
        /// <para>Limitation:</para>
        /// <para>only can use 8192 characters across all string[] entries</para>
        /// </summary>
        private List<KeyValuePair<string, FieldValue>> _Fields = new List<KeyValuePair<string, FieldValue>>();

        /// <summary>The select statement of the union.</summary>
        private string _UnionQuery;

        /// <summary>Gets just the field names.</summary>
        /// <value>The fields.</value>
        public List<string> FieldList {
            get {
                // Returns a new list of names. Adding to it does not change the fields.
                return _Fields.ConvertAll<string>(
                    delegate(KeyValuePair<string, FieldValue> pair) {
                        return pair.Key;
                    }
                );
            }
            // Names are added with null values, as select-only fields. Assigning the same list
            // twice gives every name twice.
            set {
                // append so that the existing fields are not overwritten:
                _Fields.AddRange(value.ConvertAll<KeyValuePair<string, FieldValue>>(
                    delegate(string name) {
                        return new KeyValuePair<string, FieldValue>(name, (FieldValue)null);
                    }
                ));
            }
        }

        /// <summary>Gets foms the list of fields that will be displayed.</summary>
        /// <value>The select fields.</value>
        public List<String> AllFieldList {
            get;
            internal set;
        }

        /// <summary>Gets or sets the clause that indicates the tables joned with comma</summary>
        /// <value>The joined tables.</value>
        public List<string> JoinList {
            get;
            internal set;
        }

        /// <summary>Gets the list of fields to order values .</summary>
        /// <value>the ordering of the fields</value>
        public List<string> OrderByList {
            get;
            internal set;
        }

        /// <summary>Gets the fields not displayed.</summary>
        /// <value>The fields not displayed.</value>
        public List<string> FieldsNotDisplayed {
            get;
            internal set;
        }

        /// <summary>Gets the table name ie. Event, Problem, File</summary>
        /// <value>the table name</value>
        public string TableName {
            get;
            internal set;
        }

        /// <summary>Gets a string containing the statement to select data.</summary>
        /// <value>The statement to select data.</value>
        public string StatementSelect {
            get {
                // The pieces are joined with single spaces, and the keys are used verbatim. For
                // example, fields a and b on table T with no where clause or order give "SELECT a,
                // b FROM T  ". At least one field is needed for valid SQL.
                string union = string.IsNullOrEmpty(_UnionQuery) ? "" : " UNION " + _UnionQuery;
                if (JoinList.Count == 0) {
                    return "SELECT " + Delimit(_Fields) + " FROM " + TableName + " " + Where.ClauseWithWhere + union + " " + GetOrderBy();
                } else {
                    return "SELECT " + Delimit(_Fields) + " FROM " + TableName + " " + Delimit(JoinList, " ") + " " + Where.ClauseWithWhere + union + " " + GetOrderBy();
                }
            }
        }

        /// <summary>Gets the statement insert.</summary>
        /// <value>The statement insert.</value>
        public string StatementInsert {
            get {
                VarToSql vts = new VarToSql(TableName, _Fields, false);
                return vts.SqlInsert;
            }
        }

        /// <summary>Gets the statement to update with the fields and the where clause.
        /// </summary>
        /// <value>The statement to update</value>
        public string StatementUpdate {
            get {
                VarToSql vts = new VarToSql(TableName, _Fields, false);
                // The update covers whatever rows Where.ClauseWithWhere selects. The clause is
                // appended as is.
                return vts.SqlUpdate + " " + Where.ClauseWithWhere;
            }
        }

        /// <summary>Gets the statement to delete (based on the Where class).</summary>
        /// <value>The statement to delete</value>
        public string StatementDelete {
            get {
                VarToSql vts = new VarToSql(TableName, _Fields, false);
                // Only Where limits the delete. Field values play no part in which rows are
                // removed.
                return vts.SqlDelete + " " + Where.ClauseWithWhere;
            }
        }

        /// <summary>Gets or sets the where clause and its properties.
        /// </summary>
        /// <value>where object
        /// <para>allows the programmer to use Where.Add("xxx = yyy"); Where.Add("LOWPART_ID = 123456789");</para>
        /// </value>
        public SqlWhere Where { get; set; }

        /// <summary>
        /// <para>In some cases the field names are expected to be controlled so that they are input like the order by examples.
        /// If there is no native order by and you wish to order by a column created in the sel, the new column should be
        /// passed as a fieldValue with a null value to control the output. </para>
        /// </summary>
        /// <param name="orderBy">a comma delimited list of fields as they will be passed to the query.</param>
        public void AddOrderBy(string orderBy) {
            if (!string.IsNullOrEmpty(orderBy)) {
                // Entries are appended; existing order items are kept.
                OrderByList.AddRange(SdString.ToList(orderBy));
            }
        }

        /// <summary>Adds an order by on the given field with the given sort order to the list
        /// that is used by the Sql statement after the where clause.
        ///	</summary>
        /// <param name="fieldName">Field name to sort.</param>
        /// <param name="orderBy">Sort order for the sql statement order by</param>
        public void AddOrderBy(Field fieldName, OrderBy orderBy) {
            string result;
            // Table name and field text are joined with a dot. For example, table T and field F
            // with desc give "T.F desc".
            string name = fieldName.TableName + "." + fieldName.ToString();
            // Any value other than defaultOrder or asc gives a descending sort.
            if (orderBy == OrderBy.defaultOrder) { result = name; }
            else if (orderBy == OrderBy.asc) { result = name + " asc"; }
            else { result = name + " desc"; }
            OrderByList.Add(result);
        }

        /// <summary>Clears the fields removing all fields.</summary>
        public void ClearFields() {
            _Fields.Clear();
        }

        /// <summary>Adds a FieldValue pair used Select, insert and update functions.
        /// </summary>
        /// <param name="fieldName">Name of field to add.</param>
        public void AddField(Field fieldName) {
            // Uses DottedName, while the value overloads below use fieldName.ToString().
            AddField(fieldName.DottedName);
        }

        /// <summary>Adds a field name without a value used by Select functions.
        /// </summary>
        /// <param name="fieldName">Name of field to add.</param>
        public void AddField(string fieldName) {
            // A null value marks a select-only field. Duplicate names are not checked.
            _Fields.Add(new KeyValuePair<string, FieldValue>(fieldName, null));
        }

        /// <summary>AddFieldKeyword () Add a keyword like "Distinct" to the  <c>fieldName</c>
        /// and adds the modified field name.
        /// </summary>
        /// <param name="fieldName">Field name to add</param>
        /// <param name="keyword">Keyword to modify it with</param>
        public void AddFieldKeyword(Field fieldName, Keyword keyword) {
            AddFieldKeyword(fieldName.DottedName, keyword);
        }

        /// <summary>AddFieldKeyword () Add a keyword like "Distinct" to the  <c>fieldName</c>
        /// and adds the modified field name.
        /// </summary>
        /// <param name="fieldName">Field name to add</param>
        /// <param name="keyword">Keyword to modify it with</param>
        public void AddFieldKeyword(String fieldName, Keyword keyword) {
            switch (keyword) {
                // SQL DISTINCT applies to the whole row, so this field belongs first in the select
                // list. Example: "DISTINCT T.F".
                case Keyword.Distinct: fieldName = "DISTINCT " + fieldName;
                    break;
                // Example: field T.F becomes "SUM(T.F)".
                case Keyword.Sum: fieldName = "SUM(" + fieldName + ")";
                    break;
                case Keyword.None:
                default:
                    break;
            }

            _Fields.Add(new KeyValuePair<string, FieldValue>(fieldName, null));
        }

        /// <summary>Adds a FieldValue pair used Select, insert and update functions.</summary>
        /// <param name="fieldName">Name of field to add.</param>
        /// <param name="fieldValue">Value of field to add.</param>
        internal void AddField(string fieldName, FieldValue fieldValue) {
            // Accepts a null FieldValue, which makes the field select-only.
            _Fields.Add(new KeyValuePair<string, FieldValue>(fieldName, fieldValue));
        }

        /// <summary>Adds a FieldValue pair used Select, insert and update functions.
        /// </summary>
        /// <param name="fieldName">Name of field to add.</param>
        /// <param name="fieldValue">Value of field to add.</param>
        public void AddField(Field fieldName, bool fieldValue) {
            AddField(fieldName.ToString(), new FieldValue(fieldValue));
        }

        /// <summary>Adds a FieldValue pair used Select, insert and update functions.
        /// </summary>
        /// <param name="fieldName">Name of field to add.</param>
        /// <param name="fieldValue">Value of field to add.</param>
        public void AddField(Field fieldName, DateTime fieldValue) {
            AddField(fieldName.ToString(), new FieldValue(fieldValue));
        }

        /// <summary>Adds a FieldValue pair used Select, insert and update functions.
        /// </summary>
        /// <param name="fieldName">Name of field to add.</param>
        /// <param name="fieldValue">Value of field to add.</param>
        public void AddField(Field fieldName, int fieldValue) {
            AddField(fieldName.ToString(), new FieldValue(fieldValue));
        }

        /// <summary>Adds a FieldValue pair used Select, insert and update functions.
        /// </summary>
        /// <param name="fieldName">Name of field to add.</param>
        /// <param name="fieldValue">Value of field to add.</param>
        public void AddField(Field fieldName, long fieldValue) {
            AddField(fieldName.ToString(), new FieldValue(fieldValue));
        }

        /// <summary>Adds a FieldValue pair used Select, insert and update functions.
        /// </summary>
        /// <param name="fieldName">Name of field to add.</param>
        /// <param name="fieldValue">Value of field to add.</param>
        public void AddField(Field fieldName, string fieldValue) {
            AddField(fieldName.ToString(), new FieldValue(fieldValue));
        }

        /// <summary>Adds a FieldValue pair used Select, insert and update functions.
        /// </summary>
        /// <param name="fieldName">Name of field to add.</param>
        /// <param name="fieldValue">Value of field to add.</param>
        public void AddField(Field fieldName, byte[] fieldValue) {
            AddField(fieldName.ToString(), new FieldValue(fieldValue));
        }

        /// <summary>
        /// Sets the field names and values for a insert or update.
        /// </summary>
        /// <remarks>
        /// Limitation:
        /// <para>only can use 8192 characters across all string[] entries</para>
        /// <para>Only as many pairs as the shorter array holds are added; nothing is added if either array is null.</para>
        /// </remarks>
        /// <param name="fieldNames">
        /// Array of field names. Null item(s) not allowed.
        /// </param>
        /// <param name="fieldValues">
        /// Array of values for fields. Must be same length as fieldNames. Null item(s) not allowed.
        /// </param>
        public virtual void AddFields(string[] fieldNames, FieldValue[] fieldValues) {
            if (fieldNames != null && fieldValues != null) {
                // Extra entries in the longer array are ignored.
                int count = Math.Min(fieldNames.Length, fieldValues.Length);
                for (int i = 0; i < count; i++) {
                    AddField(fieldNames[i], fieldValues[i]);
                }
            }
        }

        /// <summary>
        /// Sets the field names and values for a insert or update.
        /// </summary>
        /// <remarks>
        /// Limitation:
        /// <para>only can use 8192 characters across all string[] entries</para>
        /// </remarks>
        /// <param name="fieldNames">Array of field names. Null item(s) not allowed.</param>
        /// <param name="fieldValues">
        /// Array of values for fields. Must be same length as fieldNames. Null item(s) not allowed.
        /// </param>
        public virtual void AddFields(string[] fieldNames, string[] fieldValues) {
            if (fieldNames != null && fieldValues != null) {
                // As in the FieldValue overload, only the shorter length counts. For example, 3
                // names and 2 values add 2 pairs.
                int count = Math.Min(fieldNames.Length, fieldValues.Length);
                for (int i = 0; i < count; i++) {
                    AddField(fieldNames[i], new FieldValue(fieldValues[i]));
                }
            }
        }

        /// <summary>Adds the fields with their table names used by Select functions.
        /// </summary>
        /// <param name="fieldNames">Names of fields to add.</param>
        public void AddFields(params Field[] fieldNames) {
            foreach (Field type in fieldNames) {
                // The table name and field are joined with a dot, the same way AddOrderBy builds
                // its names.
                AddField(type.TableName + "." + type.ToString());
            }
        }

        /// <summary>Adds the fields used by Select functions.
        /// </summary>
        /// <param name="fieldNames">Names of fields to add.</param>
        internal void AddFields(string[] fieldNames) {
            foreach (string fieldName in fieldNames) {
                AddField(fieldName);
            }
        }

        /// <summary>Escape a single-quote, converting it to two consecutive single-quotes.</summary>
        /// <param name="val">String to convert.</param>
        /// <returns>String the converted string.</returns>
        public static new string EscapeValues(string val) {
            return SqlBase.EscapeValues(val);
        }

        /// <summary>Returns a new string that deliminates each original string by the delimiter.
        /// </summary>
        /// <param name="strList">List of strings.</param>
        /// <param name="delim">Delimiter.</param>
        public static string Delimit(List<string> strList, string delim = ", ") {
            StringBuilder sb = new StringBuilder();
            foreach (string str in strList) {
                // Items are separated by the delimiter, e.g. {a, b, c} gives "a, b, c". No
                // delimiter is written while the builder is still empty, so {"", b} gives "b".
                if (sb.Length > 0) { sb.Append(delim + str); } else { sb.Append(str); }
            }
            return sb.ToString();
        }

        /// <summary>Returns a new string that deliminates each original string by the delimiter.
        /// </summary>
        /// <param name="strList">List of strings.</param>
        /// <param name="delim">Delimiter.</param>
        internal static string Delimit(List<KeyValuePair<string, FieldValue>> strList, string delim = ", ") {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, FieldValue> pair in strList) {
                if (sb.Length > 0) { sb.Append(delim + pair.Key); } else { sb.Append(pair.Key); }
            }
            return sb.ToString();
        }

        // Private functions

        /// <summary>Gets the order by statement if defined.</summary>
        private string GetOrderBy() {
            string list = Delimit(OrderByList);
            // The leading space lets the result be appended directly after the where clause.
            if (string.IsNullOrEmpty(list)) { return ""; }
            return " ORDER BY " + list;
        }

        /// <summary>
        /// Inserts the fields into the table.
        /// </summary>
        /// <returns>The last insert row id into the Database </returns>
        public long Insert(DbException.Throw throwException = DbException.Throw.Yes) {
            VarToSql vts = new VarToSql(TableName, _Fields, true);
            if (throwException == DbException.Throw.Yes) {
                // The generated SQL is sent together with _Fields as parameters.
                return ExecuteNonScalarInsert(vts.SqlInsert, _Fields);
            }
            try {
                return ExecuteNonScalarInsert(vts.SqlInsert, _Fields);
            } catch (Exception ex) { }
            // With Throw.No, a failed insert returns 0 instead of a row id.
            return 0;
        }

        /// <summary>Deletes from the database.</summary>
        public void Delete(DbException.Throw throwException = DbException.Throw.Yes) {
            if (throwException == DbException.Throw.Yes) {
                ExecuteNonScalar(this.StatementDelete);
            } else {
                try {
                    ExecuteNonScalar(this.StatementDelete);
                } catch { }
            }
        }

        /// <summary>Check to see if table is valid.</summary>
        /// <returns>true if valid.</returns>
        public bool IsValidTable() {
            return IsValidTable(this.TableName);
        }

        /// <summary>Returns true if one or more rows are returned from the query.</summary>
        /// <returns>true if rows are being returned.</returns>
        public bool IsRowsReturned() {            
            string sql;
            if (JoinList.Count == 0) {
                // count(*) always returns one row, so LIMIT 1 does not cap the count. For example,
                // 57 matching rows give 57, which is greater than 0.
                sql = string.Format("SELECT count(*) FROM {0} {1} LIMIT 1", this.TableName, this.Where.ClauseWithWhere);
            } else {
                sql = string.Format("SELECT count(*) FROM {0} {1}{2}{3} LIMIT 1", this.TableName, Delimit(JoinList, " "), this.Where.ClauseWithWhere, GetOrderBy());
            }
            try {
                // Any error reports false.
                return (ExecuteScalar<int>(sql) > 0);
            } catch {
                return false;
            }
        }

        /// <summary>Adds join clauses from a comma-delimited string.
        /// </summary>
        /// <param name="joinStr">Comma-delimited join clauses.</param>
        public void Join(string joinStr) {
            if (!string.IsNullOrEmpty(joinStr)) {
                // Entries are appended; existing joins are kept.
                JoinList.AddRange(SdString.ToList(joinStr));
            }
        }

        /// <summary>Sql join type.</summary>
        public enum JoinType { Join, Left, Right, Full, Inner = Join, InnerJoin = Join, LeftOuterJoin = Left, Outer = Left, LEFT_JOIN = Left, LeftJoin = Left }

        /// <summary>Creates a join field with the values specified.
        /// </summary>
        /// <param name="joinType">The type of join to perform.</param>
        /// <param name="joinField">The field used to join on.</param>
        /// <param name="onField">The field on the other end of the join.</param>
        public void Join(JoinType joinType, Field joinField, Field onField) {
            string joinTable = joinField.TableName;
            string joinFieldName = joinField.ToString();
            string onTable = onField.TableName;
            string onFieldName = onField.ToString();
            string typeOfJoin = "JOIN";
            // Other join types are prefixed with their keyword, e.g. "LEFT JOIN". Left has several
            // names, so its ToString may give a synonym (LeftOuterJoin) that SQLite reads as an alias.
            if (joinType != JoinType.Join) { typeOfJoin = (joinType == JoinType.Left ? "LEFT" : joinType.ToString()) + " " + typeOfJoin; }
            // Example: Left with joinField T.A and onField U.B gives "LEFT JOIN T ON T.A = U.B".
            JoinList.Add(string.Format("{0} {1} ON {1}.{2} = {3}.{4}", typeOfJoin, joinTable, joinFieldName, onTable, onFieldName, typeOfJoin));
        }

        /// <summary>Returns the number of rows of a sql statement
        /// <para>Example </para>
        /// <para>Getting a count of an files by virusID</para>
        /// <para>Sql g_Sql = new Sql(SignatureInfo.At().EInfo, "File");</para>
        /// <para>g_Sql.AddField("count(*)");   // use any field</para>
        /// <para>g_Sql.Where.Add("File.FGuid = 162389789874564687948616581);</para>
        /// <para>SignatureInfo.At().iKnownVirusIDRequestCount = g_Sql.RowCount();</para>
        /// </summary>
        public int RowCount() {
            string sql;
            int count = 0;
            string fieldName = "*";
            // With exactly one field, count(field) counts only that field's non-null values. With
            // none or several fields, every row is counted.
            if (_Fields.Count == 1) { fieldName = _Fields[0].Key; }
            if (JoinList.Count == 0) {
                sql = string.Format("SELECT count({0}) FROM {1} {2}", fieldName, this.TableName, this.Where.ClauseWithWhere);
            } else {
                sql = string.Format("SELECT count({0}) FROM {1} {2}{3}{4}", fieldName, this.TableName, Delimit(JoinList, " "), this.Where.ClauseWithWhere, GetOrderBy());
            }
            try {
                // Any error leaves the count at 0.
                count = ExecuteScalar<int>(sql);
            } catch (Exception ex) { }
            return count;
        }

        /// <summary>
        /// Starts a transaction using IMMEDIATE to ensure the database is not locked by someone else.
        /// </summary>
        /// <exception cref="DbException"/>
        public void TransactionBegin(DbException.Throw throwException = DbException.Throw.Yes) {
            if (throwException == DbException.Throw.Yes) {
                base.TransactionBegin();
            } else {
                try {
                    base.TransactionBegin();
                } catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Ends a transaction to update the file.
        /// </summary>
        public void TransactionEnd(DbException.Throw throwException = DbException.Throw.Yes) {
            if (throwException == DbException.Throw.Yes) {
                base.TransactionEnd();
            } else {
                try {
                    base.TransactionEnd();
                } catch (Exception ex) { }
            }
        }

        /// <summary>Stores the select statement of the given Sql object for use in a union.
        /// </summary>
        /// <param name="unionSelect">Sql object containing the select string to use in the union.</param>
        public void Union(Sql unionSelect) {
            if (unionSelect != null) {
                // The select text is captured now. Later changes to unionSelect are not reflected.
                _UnionQuery = unionSelect.StatementSelect;
            }
        }

        /// <summary>Executes the sql as a scalar of one field and one value.
        /// </summary>
        /// <typeparam name="T">Returned value type</typeparam>
        /// <exception cref="DbException">If unsuccesful.</exception>
        public T ExecuteScalar<T>() {
            // The full select is run as a scalar, so it should return a single column.
            return ExecuteScalar<T>(this.StatementSelect);
        }

        /// <summary>Executes sql that will update a specific column or row in a database.
        /// </summary>
        /// <exception cref="DbException">any database errors.</exception>
        public void Update(DbException.Throw throwDbException = DbException.Throw.Yes) {
            if (throwDbException == DbException.Throw.Yes) {
                // The field values are passed as parameters with the update statement.
                ExecuteNonScalar(this.StatementUpdate, _Fields);
            } else {
                try {
                    ExecuteNonScalar(this.StatementUpdate, _Fields);
                } catch (Exception) { }
            }
        }

        /// <summary>Executes sql databasetable with each query as separate row.
        /// <remarks>
        /// If throwException setting alters the return value.
        /// </remarks>
        /// </summary>
        /// <param name="throwException">throws if an error is encountered rather than returning DataTable with zero rows and columns.</param>
        /// <exception cref="DbException">Thrown when the operation fails.</exception>
        public DataTable ExecuteRows(DbException.Throw throwException = DbException.Throw.Yes) {
            if (throwException == DbException.Throw.Yes) {
                // Runs without translation, because ExecuteRows(string) passes an empty language.
                return ExecuteRows(this.StatementSelect);
            }
            try {
                return ExecuteRows(this.StatementSelect);
            } catch (Exception) {
            }
            return new DataTable();
        }

        /// <summary>Operator to use on the FieldName
        /// </summary>
        public enum OrderBy {
            /// <summary>No order</summary>
            defaultOrder,
            /// <summary>Ascending order</summary>
            asc,
            /// <summary>Descending order</summary>
            desc,
            Asc = asc,
            Desc = desc,
            Ascending = asc,
            Descending = desc,
            Descend = desc
        }

        /// <summary>Keyword to use in a Select or Insert statement</summary>
        public enum Keyword {
            /// <summary>No keyword</summary>
            None,
            /// <summary>Distinct key word used in sql statement</summary>
            Distinct,
            /// <summary>Sum function in a Select statement which is used to find the total # of records</summary>
            Sum,
            DISTINCT = Distinct,
            DistinctRows = Distinct
        }
    }
}
