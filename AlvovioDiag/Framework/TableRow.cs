/*
 * Maps objects to table rows by reflection over public properties marked with
 * FieldPropertyAttribute. Write and Update collect each writable property's value into a Sql
 * object and run the insert or update, and Write copies the inserted row id back into a property
 * mapped to a "rowid" field. Reads go the other way: GetFieldNameList maps dotted names to
 * properties, those names become the select list, and LookupRow copies each result column by
 * position into the matching property. TableRow<T, U> wraps this in static helpers that create T
 * through its parameterless constructor and return lists or single objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Data;
using System.Data.SQLite;

namespace Alvovio.Diag.Framework
{
    // Class deals with connecting a single Row object to a database table
	[TESTED]
    public class TableRow
    {
		/// <summary>
		/// This is the object whose properties are read and written. When it is null, Update and
		/// Write use the TableRow itself, for subclasses that carry the attributes.
		/// </summary>
		object _FromObject = null;
		Table _TableObject = null;

        /// <summary>
        /// LookupRow walks this Sql's FieldList, so it must be set before any lookup.
        /// </summary>
        internal SqlInst Sql;
        /// <summary>
        /// Maps each dotted name to its property; it must be filled by GetFieldNameList before
        /// LookupRow runs.
        /// </summary>
        internal Dictionary<string, PropertyInfo> PiList;
        public TableRow() {}
		internal TableRow(SqlInst sql) { this.Sql = sql; }
		public TableRow(object fromObject)
		{
			_FromObject = fromObject;
		}
		public TableRow(object fromObject, Table tableObject) : this(fromObject)
		{
			_TableObject = tableObject;
		}

		/// <summary>
		/// Only non-select-only properties whose dotted name appears in fieldList are written. The
		/// table name comes from the first field added, and a null sqlWhere leaves the Sql's own
		/// where as it is.
		/// </summary>
		public void Update(Db db, List<Field> fieldList, SqlWhere sqlWhere)
		{
			if (_FromObject == null) _FromObject = this;
			Sql sql = new Sql(db);
			if (sqlWhere != null)
				sql.Where = sqlWhere;
			foreach (PropertyInfo pi in _FromObject.GetType().GetProperties())
			{
				try
				{
					foreach (FieldPropertyAttribute fieldAttribute in
						Attribute.GetCustomAttributes(pi, typeof(FieldPropertyAttribute), true)
							as FieldPropertyAttribute[])
					{
						if (fieldAttribute.IsSelectOnly)
							continue;
						if (fieldList.Find(p => p.DottedName.Equals(fieldAttribute.DottedName)) != null)
							AddWriteField(sql, pi, fieldAttribute);
					}
				}
				catch (Exception) { /* Not all property names have a Field attribute */ }
			}
			sql.Update(DbException.Throw.Yes);		// Returns number of rows affected
		}

		[TESTED]
		public long Write(Db db)
		{
			// If several properties map to rowid, the last one found receives the id.
			PropertyInfo piHasLastInserId = null;
			if (_FromObject == null) _FromObject = this;
			Sql sql = new Sql(db);
			foreach (PropertyInfo pi in _FromObject.GetType().GetProperties())
			{
				try
				{
					foreach (FieldPropertyAttribute fieldAttribute in
						Attribute.GetCustomAttributes(pi, typeof(FieldPropertyAttribute), true)
							as FieldPropertyAttribute[])
					{
						if (fieldAttribute.IsSelectOnly)
							continue;
						// AddWriteField returns a property only for a rowid field, and that field
						// is not inserted.
						var lastInsertId = AddWriteField(sql, pi, fieldAttribute);
						if (lastInsertId != null) piHasLastInserId = lastInsertId;
					}
				}
				catch (Exception) { /* Not all property names have a Field attribute */ }
			}
			// The id Insert returns is written to the rowid property through SetValue, so that
			// property must accept a long.
			long lastId = sql.Insert(DbException.Throw.Yes);
			if (piHasLastInserId != null)
				piHasLastInserId.SetValue(_FromObject, lastId, null);
			return lastId;
		}

		PropertyInfo AddWriteField(Sql sql, PropertyInfo pi, FieldPropertyAttribute fieldAttribute)
		{
			// The Sql has no table until the first mapped property supplies it from its attribute.
			if (string.IsNullOrEmpty(sql.TableName)) sql.TableName = fieldAttribute.TableName;
			if (fieldAttribute.FieldName.Equals("rowid", StringComparison.OrdinalIgnoreCase))
				return pi;
			object value = pi.GetValue(_FromObject, null);
			// A null property adds no field at all.
			if (value != null)
			{
				// If it's an Enum, convert to int and add Enum as text
				if (value.GetType().IsEnum)
				{
					// The unboxing cast only works for int-based enums; the FieldEnumName column
					// then gets Language.Append text or the enum name, depending on
					// Language.IsTextType.
					sql.AddField(fieldAttribute.FieldName, new FieldValue((Int32)value));
					if (!string.IsNullOrEmpty(fieldAttribute.FieldEnumName))
						sql.AddField(fieldAttribute.FieldEnumName, Language.IsTextType(fieldAttribute.FieldEnumName, Language.Type.Float)
							? Language.Append((Enum)value) : value.ToString());
				}
				else
					sql.AddField(fieldAttribute.FieldName, FieldValue.ValueOf(value));
			}
			return null;
		}

		/// <summary>
		/// Reads attributes without inheritance, unlike the write paths. A duplicate dotted name
		/// makes Dictionary.Add throw, which is caught, so the first property keeps the name.
		/// </summary>
		internal Dictionary<string, PropertyInfo> GetFieldNameList(object fromObject)
        {
			var fieldList = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo pi in fromObject.GetType().GetProperties())
            {
                try
                {
                    foreach (FieldPropertyAttribute fieldAttribute in
                        pi.GetCustomAttributes(typeof(FieldPropertyAttribute), false)
                            as FieldPropertyAttribute[])
                    {
                        fieldList.Add(fieldAttribute.DottedName, pi);
                    }
                }
                catch (Exception) { /* Not all property names have a Field attribute */ }
            }
            return fieldList;
        }
		// Uses the row's object to put the values
		[TESTED]
		internal void LookupRow(DataRow row, Object setValueForObject)
		{
			PropertyInfo pi;
			// di advances for every name in FieldList, found or not, so it always equals the
			// column position. For example, with FieldList [A.x, A.y, A.z] and y unmapped, x reads
			// column 0 and z reads column 2.
			int di = 0;

			foreach (string fieldName in Sql.FieldList)
            {
                try
                {
					if (PiList.TryGetValue(fieldName, out pi))
					{
						try
						{
							// DBNull becomes null before a direct set. If the types differ,
							// SdConvert.ChangeType is tried, and if that fails too the property
							// keeps its old value.
							var value = row.ItemArray[di];
							if (value != null && value.GetType().Equals(typeof(DBNull)))
								value = null;
							pi.SetValue(setValueForObject, value, null);
						}
						catch (Exception)
						{
							try
							{
								pi.SetValue(setValueForObject, SdConvert.ChangeType(pi.PropertyType, row.ItemArray[di]), null);
							}
							catch (Exception) { }
						}
					}
                }
                catch (ArgumentNullException) { }    // ignore stuff that can't be converted
                di++;
            }
        }

		[TESTED]
		public static long Write(Db db, object fromObject)
		{
			TableRow tableRow = new TableRow(fromObject);
			return tableRow.Write(db);
		}

		[TESTED]
		public static void Lookup(SqlInst sql, DataRow row, object fromObject)
		{
			// PiList comes from fromObject, while column order comes from the given Sql's
			// FieldList.
			TableRow tableRow = new TableRow(sql);
			tableRow.PiList = tableRow.GetFieldNameList(fromObject);
			tableRow.LookupRow(row, fromObject);
		}
    }

    // Class deals with connecting a single Row object to a database table
    public class TableRow<T, U> : TableRow where U : Table
    {
        public TableRow() : base() { }
        public TableRow(T fromObject, U tableObject) : base(fromObject, tableObject) { }

        ICollection<T> LookupRows(Db db, SqlWhere sqlWhere, params KeyValuePair<Field,SqlInst.OrderBy>[] orderBy)
        {
            Sql sql = new Sql(db);
            if (sqlWhere != null)
                sql.Where = sqlWhere;
			// The order-by pairs are added in the order they are given.
			if (orderBy != null)
				foreach (KeyValuePair<Field, SqlInst.OrderBy> kv in orderBy)
					sql.AddOrderBy(kv.Key, kv.Value);
			return LookupRows(sql);
        }

        ICollection<T> LookupRows(Db db, SqlWhere sqlWhere)
        {
            Sql sql = new Sql(db);
            if (sqlWhere != null)
                sql.Where = sqlWhere;
            return LookupRows(sql);
        }

        ICollection<T> LookupRows(SqlInst sql)
        {
			// One T is created up front only to read its attributes. If T cannot be created, an
			// empty list comes back, and a DbException from the query also gives an empty list.
			ICollection<T> fromObjectList = new List<T>();
			T obj;
            try // to avoid IDisposable warning
            {
                obj = (T)Activator.CreateInstance(typeof(T));
            }
            catch
            {
                return fromObjectList;
            }
			PiList = GetFieldNameList(obj);
			
			// add converted sql.Select type strings
			// add converted type strings
            this.Sql = sql;
			// Adds every mapped dotted name as a select field, so the column order follows
			// PiList's order and matches what LookupRow walks.
			AddSqlFields();

            try
            {
                DataTable dt = this.Sql.ExecuteRows(DbException.Throw.Yes);
                foreach (DataRow row in dt.Rows)
                {
                    obj = (T)Activator.CreateInstance(typeof(T));
                    LookupRow(row, obj);
                    fromObjectList.Add(obj);
                }
            }
            catch (DbException) { }

            return fromObjectList;
        }

        T LookupTable(Db db, SqlWhere sqlWhere)
        {
            this.Sql = new Sql(db);
            // The table is U's type name, and a false IsRowsReturned throws NullReferenceException
            // before the select list is built; the Lookup overloads with a fallback catch that as
            // "not found".
            Sql.TableName = typeof(U).Name;
            this.Sql.Where = sqlWhere;

            if (!this.Sql.IsRowsReturned())
            {
                throw (new NullReferenceException("Item not found for SqlWhere: " + sqlWhere.ToString()));
            }

            T fromObject;
            try // to avoid IDisposable warning
            {
                fromObject = (T)Activator.CreateInstance(typeof(T));
            }
            catch
            {
                return (default(T));
            }

            PiList = GetFieldNameList(fromObject);

            // add converted sql.Select type strings
            // add converted type strings
            foreach (KeyValuePair<string, PropertyInfo> kv in PiList)
            {
                this.Sql.AddField(kv.Key.ToString());
            }

            DataTable dt;
            try
            {
                dt = this.Sql.ExecuteRows(DbException.Throw.Yes);
                // Only the first row is copied; any further rows are ignored.
                if (dt.Rows.Count > 0)
                {
                    // there should only be one row returned from pass in row value
                    LookupRow(dt.Rows[0], fromObject);
                }
            }
            catch (DbException) { }

            return fromObject;
        }

        /// <summary>
        /// Keeps the caller's Sql and its field list unchanged, so only selected columns whose
        /// names equal a mapped dotted name are filled.
        /// </summary>
        T LookupTable(SqlInst sql)
        {
			this.Sql = sql;
            if (!this.Sql.IsRowsReturned())
            {
                throw (new NullReferenceException("Item not found for Sql: " + sql.ToString()));
            }

            T fromObject;
            try // to avoid IDisposable warning
            {
                fromObject = (T)Activator.CreateInstance(typeof(T));
            }
            catch
            {
                return (default(T));
            }

            PiList = GetFieldNameList(fromObject);

            DataTable dt;
            try
            {
                dt = this.Sql.ExecuteRows(DbException.Throw.Yes);
                if (dt.Rows.Count > 0)
                {
                    // there should only be one row returned from pass in row value
                    LookupRow(dt.Rows[0], fromObject);
                }
            }
            catch (DbException) { }

            return fromObject;
        }

		void AddSqlFields()
		{
			foreach (KeyValuePair<string, PropertyInfo> kv in PiList)
			{
				// When the Sql has no table, it takes the part before the first dot of the first
				// key, e.g. "SdVarTbl" from "SdVarTbl.Name".
				if (string.IsNullOrEmpty(this.Sql.TableName))
				{
					var ss = kv.Key.Split('.');
					if (ss.Length > 0)
					   this.Sql.TableName = ss[0];
				}

				 
				this.Sql.AddField(kv.Key.ToString());
			}
		}
        // Lookup all rows of a table
        public static ICollection<T> LookupList(Db db)
        {
            // A null where passes through, so the table name comes from AddSqlFields.
            return (LookupList(db, null));
        }

        public static ICollection<T> LookupList(Db db, SqlWhere sqlWhere)
        {
            TableRow<T, U> tableObj = new TableRow<T, U>();
            return (tableObj.LookupRows(db, sqlWhere));
        }

        public static ICollection<T> LookupList(Db db, SqlWhere sqlWhere, params KeyValuePair<Field, SqlInst.OrderBy>[] orderBy)
        {
            TableRow<T, U> tableObj = new TableRow<T, U>();
            return (tableObj.LookupRows(db, sqlWhere, orderBy));
        }

        public static ICollection<T> LookupList(SqlInst sql)
        {
            TableRow<T, U> tableObj = new TableRow<T, U>();
            return (tableObj.LookupRows(sql));
        }

		public static void Lookup(SqlInst sql, DataRow row, T fromObject)
        {
			TableRow.Lookup(sql, row, fromObject);
        }

        public static T Lookup(SqlInst sql, DataRow row)
        {
            T t;
            try
            {
                t = (T)Activator.CreateInstance(typeof(T));
            }
            catch
            {
                // Returns default(T) when T has no usable parameterless constructor.
                return (default(T));
            }
            TableRow<T, U>.Lookup(sql, row, t);
            return t;
        }
        
        // Lookup a single record; throws if it is not found
        public static T Lookup(Db db, SqlWhere sqlWhere)
        {
            TableRow<T, U> tableObj = new TableRow<T, U>();
            return (tableObj.LookupTable(db, sqlWhere));
        }

        // Lookup a single record; returns returnIfNotFound if it is not found
        public static T Lookup(Db db, SqlWhere sqlWhere, T returnIfNotFound)
        {
            // Only DbException and NullReferenceException, the latter thrown as "not found", turn
            // into returnIfNotFound; other exceptions propagate.
            try
            {
                return (TableRow<T, U>.Lookup(db, sqlWhere));
            }
            catch (DbException) { }
            catch (NullReferenceException) { }
            return (returnIfNotFound);
        }

        // Lookup a single record; throws if it is not found
        public static T Lookup(SqlInst sql)
        {
            TableRow<T, U> tableObj = new TableRow<T, U>();
            return (tableObj.LookupTable(sql));
        }

        // Lookup a single record; returns returnIfNotFound if it is not found
        public static T Lookup(SqlInst sql, T returnIfNotFound)
        {
            // Same fallback rule as the Db and SqlWhere overload.
            try
            {
                return (TableRow<T, U>.Lookup(sql));
            }
            catch (DbException) { }
            catch (NullReferenceException) { }
            return (returnIfNotFound);
        }

		/// <summary>
		/// Inserts rowObject and returns the new row id from Write.
		/// </summary>
		public static long Write(Db db, T rowObject, U table)
        {
			TableRow<T, U> tableRow = new TableRow<T, U>(rowObject, table);
			return tableRow.Write(db);
        }
    }
}
