/*
 * Turns a table name and an ordered list of field name/value pairs into parameterized INSERT,
 * UPDATE and DELETE text. The constructor gives each non-null FieldValue a sequential parameter
 * name and records its column with an @-placeholder, while null values stay as columns with no
 * placeholder. Statement strings and the field-name list are built lazily on first property access
 * and then cached. The UPDATE and DELETE text ends after the SET list or the table name, with no
 * WHERE clause added here.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alvovio.Diag.Framework {
    public class VarToSql {

        /// <summary>
        /// Pre-increments the shared counter, so a first call with index 0 returns "P1" and leaves
        /// index at 1.
        /// </summary>
        private static  string NextParamName(ref int index) {
            index++;
            return "P"+index.ToString();
        }

        string m_tableName;
        private List<KeyValuePair<string, string>> _SqlFieldList = new List<KeyValuePair<string, string>>();
        private StringBuilder _SqlInsert;
        private StringBuilder _SqlUpdate;
        private StringBuilder _SqlDelete;
        private List<string> _SqlFieldNameList;

        public VarToSql(string tableName, List<KeyValuePair<string, FieldValue>> fields, bool isInsertStmt = false) {
            m_tableName = tableName;
            int paramIndex = 0;
            foreach (KeyValuePair<string, FieldValue> kvp in fields) {
                if (kvp.Value != null) {
                    // ParamName is set on the caller's FieldValue, so values can be bound under
                    // the same names; null entries take no number, e.g. A=x, B=null, C=y gives
                    // A=@P1 and C=@P2.
                    kvp.Value.ParamName = NextParamName(ref paramIndex);
                    _SqlFieldList.Add(new KeyValuePair<string, string>(kvp.Key, "@" + kvp.Value.ParamName));
                }
                else {
                    _SqlFieldList.Add(new KeyValuePair<string, string>(kvp.Key, null));
                }
            }
            // Null marks each statement as not yet built, so its getter builds it on first access.
            this._SqlInsert = null;
            this._SqlUpdate = this._SqlDelete = null;
        }

        void BuildInsertStmt() {
            _SqlInsert = new StringBuilder();
            StringBuilder sbCols = new StringBuilder();
            StringBuilder sbVals = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in _SqlFieldList) {
                if (kvp.Value == null) continue;    // select-only field: not written
                SdStringBuilder.AppendDelimited(sbCols, kvp.Key, ",");
                SdStringBuilder.AppendDelimited(sbVals, kvp.Value, ",");
            }

            // Columns and placeholders are collected in the same loop, so their positions line up
            // pair by pair.
            _SqlInsert.AppendFormat("INSERT INTO {0} ({1}) VALUES ({2})", m_tableName, sbCols.ToString(), sbVals.ToString());
        }

        void BuildUpdateStmt() {
            _SqlUpdate = new StringBuilder();
            StringBuilder sbUpdateCols = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in _SqlFieldList) {
                if (kvp.Value == null) continue;    // select-only field: not written
                SdStringBuilder.AppendDelimited(sbUpdateCols, kvp.Key + "=" + kvp.Value, ",");
               }
            // Without a WHERE clause this text, as returned, applies to every row of the table.
            _SqlUpdate.AppendFormat("UPDATE {0} SET {1}", m_tableName, sbUpdateCols.ToString());
           }

        void BuildDeleteStmt() {
            _SqlDelete = new StringBuilder();
            _SqlDelete.Append("DELETE FROM "+m_tableName);
        }

        /// <summary>
        /// Null-valued fields are included here, unlike in the statement builders, so the list
        /// matches the input's count and order.
        /// </summary>
        void BuildSqlFieldNameList() {
            _SqlFieldNameList = new List<string>();
            foreach (KeyValuePair<string, string> kvp in _SqlFieldList) {
                _SqlFieldNameList.Add(kvp.Key);
            }
        }

        public List<string> FieldNameList {
            get{
                // The same List instance is returned on every call, so a change one caller makes
                // is seen by later callers.
                if (_SqlFieldNameList == null) BuildSqlFieldNameList();
                return _SqlFieldNameList;}
        }

        public string SqlInsert {
            get {
                if (_SqlInsert == null)  BuildInsertStmt();
                return _SqlInsert.ToString();}
        }

        public string SqlUpdate {
            get {
                if (_SqlUpdate == null) BuildUpdateStmt();
                return _SqlUpdate.ToString();}
        }

        public string SqlDelete {
            get {
                if (_SqlDelete == null) BuildDeleteStmt();
                return _SqlDelete.ToString();}
        }


        //*********** Method to Convert Types according to Sql data types
        string ConvertSqlTypes(object value) {
            // Null becomes an empty string, not the SQL NULL keyword.
            if (value == null) return String.Empty;

            Type valType = value.GetType();
            if (valType.Equals(typeof(bool))) {
                if ((bool)value == false) return "0"; else return "1";
            }
            // A DateTime becomes text such as 2000-01-31 13:05:09, with a 24-hour clock and no
            // fraction of a second.
            if (valType.Equals(typeof(DateTime))) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            // Converting to the value's own type leaves it unchanged, so this is the value's own
            // ToString, formatted with the current culture.
            return Convert.ChangeType(value, value.GetType()).ToString();
        }
    }
}
