using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    public class FsRegMapTbl : Table
    {
        private const String _tableName = "FsRegMapTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.UNIQUE)]
                 Name = 0,
            [FieldEnum(FieldType.L_INT, FieldIndex.MULTIPLE)]
                 IdFK,
            [FieldEnum(FieldType.INT)]
                 LinkTypeI,
            [FieldEnum(FieldType.STR)]
                 LinkTypeStr,
            [FieldEnum(FieldType.INT)]
                 ViewI,
          [FieldEnum(FieldType.STR)]
                 ShortNameFK
        };
        public enum LinkType {
             Dir, 
             File, 
             Key,
             Value,
        }

        public static Field Name { get { return new Field(_tableName, Fields.Name); } }
        public static Field IdFK { get { return new Field(_tableName, Fields.IdFK); } }
        public static Field LinkTypeI { get { return new Field(_tableName, Fields.LinkTypeI); } }
        public static Field LinkTypeStr { get { return new Field(_tableName, Fields.LinkTypeStr); } }
        public static Field ViewI { get { return new Field(_tableName, Fields.ViewI); } }
        public static Field ShortNameFK { get { return new Field(_tableName, Fields.ShortNameFK); } }

        public FsRegMapTbl()
        {
        }
    }
}
