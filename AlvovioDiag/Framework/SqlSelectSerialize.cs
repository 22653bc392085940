namespace Alvovio.Diag.Framework {
    using System;
    using System.Collections.Generic;

    /// <summary>SQL Select Serializer provides a mechanism to serialize/deserialize an Sql.
    /// <para>Reason the serialization is not copying so much is to avoid greater obscurity.</para>
    /// </summary>
    public class SqlSelectSerialize {
        /// <summary>Initializes a new instance of the <see cref="SqlSelectSerialize"/> class.
        /// <para>Needed for the Serializer</para>
        /// </summary>
        public SqlSelectSerialize() { }

        /// <summary>Initializes a new instance of the <see cref="SqlSelectSerialize"/> class.
        /// </summary>
        /// <param name="sql">object with the serialized attributes.</param>
        public SqlSelectSerialize(Sql sql) {
            FromTable = sql.TableName;
            // FieldList returns only the field names, so any field values held by the Sql are not
            // serialized.
            SelectFields = sql.FieldList;
            SelectAllFields = sql.AllFieldList;
            // Join and order lists are shared by reference with the Sql, so later changes to
            // either object show in both.
            JoinList = sql.JoinList;
            OrderByList = sql.OrderByList;
            // Only the clause text of Where is kept.
            WhereClause = sql.Where.Clause;
        }

        /// <summary>Initializes a new instance of the <see cref="SqlSelectSerialize"/> class.
        /// </summary>
        /// <param name="sql">object with the serialized attributes.</param>
        /// <param name="fieldsNotDisplayed">fieldsNotDisplayed.</param>
        public SqlSelectSerialize(Sql sql, List<string> fieldsNotDisplayed) : this(sql) {
            // GetSql does not copy this list back onto the rebuilt Sql.
            FieldsNotDisplayed = fieldsNotDisplayed;
        }

        /// <summary>Gets the table name that values are being selected from.</summary>
        /// <value>The table name.</value>
        public string FromTable {
            get;
            set;
        }

        /// <summary>Gets or sets the list of fields that will be displayed.</summary>
        /// <value>The select fields.</value>
        public List<string> SelectFields {
            get;
            set;
        }

        /// <summary>Gets foms the list of fields that will be displayed.</summary>
        /// <value>The select fields.</value>
        public List<String> SelectAllFields {
            get;
            set;
        }

        /// <summary>Gets or sets the clause that indicates the tables joned with comma</summary>
        /// <value>The joined tables.</value>
        public List<string> JoinList {
            get;
            set;
        }

        /// <summary>Gets the list of fields to order values .</summary>
        /// <value>the ordering of the fields</value>
        public List<string> OrderByList {
            get;
            set;
        }

        /// <summary>Gets the fields not displayed.</summary>
        /// <value>The fields not displayed.</value>
        public List<string> FieldsNotDisplayed {
            get;
            set;
        }

        /// <summary>Gets the where clause.</summary>
        /// <value>The where clause.</value>
        public string WhereClause {
            get;
            set;
        }

        /// <summary>Gets the instance of the Sql class.</summary>
        /// <returns>returns Sql object</returns>
        public Sql GetSql(Db db) {
            // The FieldList setter appends to the new Sql's empty list and calls ConvertAll, so
            // SelectFields must not be null. "Where = { Clause = ... }" sets Clause on the
            // SqlWhere created by Init; it does not replace that object.
            Sql sql = new Sql(db) {
                TableName = FromTable,
                FieldList = SelectFields,
                AllFieldList = SelectAllFields,
                JoinList = JoinList,
                OrderByList = OrderByList,
                Where = { Clause = WhereClause }
            };
            return sql;
        }

    }
}
