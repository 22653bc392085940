using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
     public class IISDirTbl : Table
     {
         private const String _tableName = "IISDirTbl";

         public new static String ToString()
         {
             return _tableName;
         }

         public Fields Columns { get; private set; }
         public enum Fields
         {
             [FieldEnum(FieldType.INCREMENT)]
                    RowId = 0,
             [FieldEnum(FieldType.L_INT, FieldIndex.MULTIPLE)]
                    ParentIdFK =1,
             [FieldEnum(FieldType.STR, FieldIndex.MULTIPLE)]
                    Name=2,
             [FieldEnum(FieldType.STR)]
                    Path =3
         };

         public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
         public static Field ParentIdFK { get { return new Field(_tableName, Fields.ParentIdFK); } }
         public static Field Name { get { return new Field(_tableName, Fields.Name); } }
         public static Field Path { get { return new Field(_tableName, Fields.Path); } }

         public IISDirTbl()
         {
         }
     }
}
