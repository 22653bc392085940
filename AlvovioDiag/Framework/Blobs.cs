using System;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// The table Blob stores its data in (a table is named after its class): one row a blob,
    /// found by its rowid, which FsFiles and the other tables keep. Encoding_LTH holds the
    /// EncodingType name.
    /// </summary>
    public class Blobs : Table
    {
        private const String _tableName = "Blobs";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.fint32)]
                Size_LTH = 0,
            [FieldEnum(FieldType.fstring)]
                Encoding_LTH,
            [FieldEnum(FieldType.fblob)]
                Data_LTH
        };

        public static Field Size_LTH { get { return new Field(_tableName, Fields.Size_LTH); } }
        public static Field Encoding_LTH { get { return new Field(_tableName, Fields.Encoding_LTH); } }
        public static Field Data_LTH { get { return new Field(_tableName, Fields.Data_LTH); } }
    }
}
