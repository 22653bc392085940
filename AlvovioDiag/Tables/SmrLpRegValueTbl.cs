using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Registry values the load point analysis picked, each a link to its registry value row.
    /// </summary>
    public class SmrLpRegValueTbl : Table
    {
        private const String _tableName = "SmrLpRegValueTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.ForeignKey, FieldIndex.Normal)]
                 RegValueIdFK = 0
        };

        public static Field RegValueIdFK { get { return new Field(_tableName, Fields.RegValueIdFK); } }

        public SmrLpRegValueTbl()
        {
        }
    }
}
