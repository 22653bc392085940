using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
     public class LogEntryTbl : Table
     {
         private const String _tableName = "LogEntryTbl";

         public new static String ToString()
         {
             return _tableName;
         }

         public Fields Columns { get; private set; }
         public enum Fields
         {
             [FieldEnum(FieldType.DATE, FieldIndex.MULTIPLE)]
                Timestamp_LTH = 0,
             [FieldEnum(FieldType.STR, FieldIndex.MULTIPLE)]
                LogType_LTHD = 1,
             [FieldEnum(FieldType.STR)]
                Severity_LTHD = 2,
             [FieldEnum(FieldType.STR)]
                Description_LTH = 3,
             [FieldEnum(FieldType.STR)]
                Fields_LTH = 4
         };

         public static Field Timestamp_LTH { get { return new Field(_tableName, Fields.Timestamp_LTH); } }
         public static Field LogType_LTHD { get { return new Field(_tableName, Fields.LogType_LTHD); } }
         public static Field Severity_LTHD { get { return new Field(_tableName, Fields.Severity_LTHD); } }
         public static Field Description_LTH { get { return new Field(_tableName, Fields.Description_LTH); } }
         public static Field Fields_LTH { get { return new Field(_tableName, Fields.Fields_LTH); } }

         public LogEntryTbl()
         {
         }
     }
}
