/*
 * Maps one IISPropertyTbl row to a named setting owned by the IISDir whose RowId equals ParentId;
 * the value is kept as a string, with several values separated by semicolons and split on demand
 * by GetValues and GetIntValue.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class IISProperty : TableRow<IISProperty, IISPropertyTbl>
    {
        [FieldPropertyAttribute(typeof(IISPropertyTbl), IISPropertyTbl.Fields.ParentIdFK)]
        public long ParentId {get;set;}

        [FieldPropertyAttribute(typeof(IISPropertyTbl), IISPropertyTbl.Fields.Name)]
        public string Name { get; set; }

        [FieldPropertyAttribute(typeof(IISPropertyTbl), IISPropertyTbl.Fields.Value)]
        public string Value { get; set; }

        /// <summary>
        /// One enum property is bound to both the ValueTypeI and ValueTypeStr columns.
        /// </summary>
        [FieldPropertyAttribute(typeof(IISPropertyTbl), IISPropertyTbl.Fields.ValueTypeI, IISPropertyTbl.Fields.ValueTypeStr)]
        public IISPropertyTbl.ValueType ValueType { get; set; }

        public IISProperty()
        {
            ParentId = 0;
            Name = string.Empty;
            ValueType = IISPropertyTbl.ValueType.VtUnknown;
            Value = string.Empty;
        }

        public IISProperty(long parentId, string name, IISPropertyTbl.ValueType valueType, string valueStr)
        {
            ParentId = parentId;
            Name = name;
            ValueType = valueType;
            Value = valueStr;
        }

        public static List<IISProperty> LookupByName(Db db, string name)
        {
            SqlWhere where = new SqlWhere();
            where.And(IISPropertyTbl.Name, SqlWhere.Operator.EQ, name);
            // Every row with this name is returned, across all parent directories.
            return new List<IISProperty>(IISProperty.LookupList(db, where));
        }

        public string[] GetValues()
        {
            // Empty entries are dropped, so "a;;b;" gives ["a", "b"] and an empty Value gives an
            // empty array.
            string[] ss_values = Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
            return ss_values;
        }
        public int GetIntValue()
        {
            string[] ss_values = Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first entry is read, so "80;443" gives 80; an empty Value leaves ss_values
            // empty, and indexing it throws.
            int iVal = int.Parse(ss_values[0]);
            return iVal;
        }
    }
}
