using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
     public class IISPropertyTbl : Table
     {
         private const String _tableName = "IISPropertyTbl";

         public new static String ToString()
         {
             return _tableName;
         }

         public enum ValueType
         {
             VtUnknown = 0,
             VtInt32 = 1,
             VtBool = 2,
             VtString = 3,
             Other = VtUnknown,
         }
         public Fields Columns { get; private set; }
         public enum Fields
         {
             [FieldEnum(FieldType.L_INT, FieldIndex.MULTIPLE)]
                    ParentIdFK = 0,
             [FieldEnum(FieldType.STR)]
                    Name = 1,
             [FieldEnum(FieldType.STR)]
                    Value = 2,
             [FieldEnum(FieldType.INT)]
                    ValueTypeI = 3,
             [FieldEnum(FieldType.STR)]
                    ValueTypeStr = 4
         };
         public static Field ParentIdFK { get { return new Field(_tableName, Fields.ParentIdFK); } }
         public static Field Name { get { return new Field(_tableName, Fields.Name); } }
         public static Field Value { get { return new Field(_tableName, Fields.Value); } }
         public static Field ValueTypeI { get { return new Field(_tableName, Fields.ValueTypeI); } }
         public static Field ValueTypeStr { get { return new Field(_tableName, Fields.ValueTypeStr); } }

         public static ValueType GetValueType(object value)
         {
             System.Type valType = value.GetType();
             if (valType.Equals(typeof(int)))
             {
                 return IISPropertyTbl.ValueType.VtInt32;
             }
             else if (valType.Equals(typeof(string)))
             {
                 return IISPropertyTbl.ValueType.VtString;
             }
             else if (valType.Equals(typeof(bool)))
             {
                 return IISPropertyTbl.ValueType.VtBool;
             }
             return IISPropertyTbl.ValueType.VtUnknown;
         }

         public IISPropertyTbl()
         {
         }
     }

}
