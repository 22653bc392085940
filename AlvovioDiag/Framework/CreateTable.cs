/*
 * Builds a CREATE TABLE statement for a Table object by reflection. Each enum-typed public
 * property of the table points to an enum, and every public static field of that enum tagged with
 * FieldEnumAttribute becomes a column. Column definitions pile up in _Fields during one Sql call.
 * Columns marked for indexing also add CREATE INDEX statements to IndexList, which CreateDb runs
 * only after all tables exist.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// This get all the data from specified ID definitions and then generates create sql command.
    /// </summary>
    public class CreateTable
    {
        
        private StringBuilder _Fields = new StringBuilder();

        private Table _Table;

        internal List<String> IndexList { get; private set; }

        public static string Sql(Table table, out List<String> indexList)
        {
            CreateTable create = new CreateTable(table);
            // The list is handed out before Sql() fills it. The caller still sees the index
            // statements because it holds the same list object.
            indexList = create.IndexList;
            return create.Sql();
        }
        internal CreateTable(Table table)
        {
            this._Table = table;
            IndexList = new List<string>();
        }

        private string Sql()
        {
            foreach (PropertyInfo propertyInfo in _Table.GetType().GetProperties())
            {
                // If the property is of an enum type, its members
                // tagged with a field attribute define the table's fields
                if (propertyInfo.PropertyType.IsEnum)
                {
                    // fields
                    CreateField(propertyInfo);
                }
            }
            // The table name is the last dot-separated part of the table's ToString text; for
            // example "X.Y.Disk" gives Disk.
            return string.Format("Create table {0} ({1})", CreateDb.GetTableName(_Table.ToString()), _Fields.ToString());
        }
        private void CreateField(PropertyInfo pi)
        {
            FieldInfo[] FI = pi.PropertyType.GetFields(BindingFlags.Static | BindingFlags.Public);
            FieldInfo FirstField = FI[0];

            // Then go over each field looking for those tagged as elements.
            foreach (FieldInfo fi in pi.PropertyType.GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                // An exception while reading one field's attributes is swallowed, so only that
                // field is skipped and the other fields still become columns.
                try
                {
                    foreach (FieldEnumAttribute Att in fi.GetCustomAttributes(typeof(FieldEnumAttribute), false) as FieldEnumAttribute[])
                    {
                        // Save having to special case rowid all over the place
                        if (string.Compare(fi.Name, "rowid", StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // Fields named rowid in any letter case never become columns.
                            AddField(fi.Name, Att);
                        }
                    }
                }
                catch (Exception) { }
            }            
        }

        private void AddField(string fieldName, FieldEnumAttribute field)
        {
            // A comma goes before every column but the first.
            if (_Fields.Length > 0)
            {
                _Fields.Append(",");
            }
            _Fields.AppendFormat("{0} {1}", fieldName, field.GetFieldTypeStr());
            // FieldNull.Not adds no clause, NotNull adds NOT NULL, and any other value adds NULL.
            if (field.FieldNull != FieldNull.Not)
            {
                _Fields.Append(field.FieldNull == FieldNull.NotNull ? " NOT NULL" : " NULL");
            }
            if (field.Index == FieldIndex.Primary)
            {
                // Under SQLite's ON CONFLICT IGNORE, an insert that repeats an existing key is
                // dropped without an error.
                _Fields.Append(" Primary Key ON CONFLICT IGNORE");
            }
            else if (field.Index == FieldIndex.Index)
            {
                // For table Disk and field Serial this gives CREATE INDEX Disk_Serial_IDX ON
                // Disk(Serial). A primary key column gets no separate index.
                IndexList.Add(string.Format("CREATE INDEX {0}_{1}_IDX ON {0}({1})", CreateDb.GetTableName(_Table.ToString()), fieldName));
            }
        }
    }
}
