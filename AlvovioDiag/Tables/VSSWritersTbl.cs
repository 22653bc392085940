/*
 * Maps VSS writer rows. Each VSSWriters object carries a writer's name, id and instance id, plus
 * an error and a state, each held both as an integer and as text, all bound by attribute to
 * VSSWritersTbl columns. VSSWritersTbl supplies the table name, the column list with its index
 * flags and the Field handles for queries.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class VSSWriters : TableRow<VSSWriters, VSSWritersTbl>
    {
        [FieldProperty(typeof(VSSWritersTbl), VSSWritersTbl.Fields.VSSWriterName_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(VSSWritersTbl), VSSWritersTbl.Fields.VSSWriterId_LTH)]
        public string Id { get; set; }

        [FieldProperty(typeof(VSSWritersTbl), VSSWritersTbl.Fields.VSSInstId_LTH)]
        public string InstId { get; set; }

        /// <summary>
        /// Error and state each get two columns and two properties (ErrorI/ErrorStr and
        /// StateI/StateStr), whereas SyvenorDef binds its one DefType property to both an integer
        /// and a text column.
        /// </summary>
        [FieldProperty(typeof(VSSWritersTbl),
            VSSWritersTbl.Fields.VSSWriterErrorI)]
        public int ErrorI { get; set; }

        [FieldProperty(typeof(VSSWritersTbl),
            VSSWritersTbl.Fields.VSSWriterError_LTHD)]
        public string ErrorStr { get; set; }

        [FieldProperty(typeof(VSSWritersTbl),
            VSSWritersTbl.Fields.VSSWriterStateI)]
        public int StateI { get; set; }

        [FieldProperty(typeof(VSSWritersTbl),
            VSSWritersTbl.Fields.VSSWriterState_LTHD)]
        public string StateStr { get; set; }
    }

    public class VSSWritersTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "VSSWritersTbl";

        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums

        public enum Fields
        {
            /// <summary>
            /// Each of the three identity columns is flagged FieldIndex.UNIQUE, the only such flags
            /// in this folder. The error and state columns have no index argument.
            /// </summary>
            [FieldEnum(FieldType.TEXT, FieldIndex.UNIQUE)]
            VSSWriterName_LTH,
            [FieldEnum(FieldType.TEXT, FieldIndex.UNIQUE)]
            VSSWriterId_LTH,
            [FieldEnum(FieldType.TEXT, FieldIndex.UNIQUE)]
            VSSInstId_LTH,
            /// <summary>
            /// Nothing in this file keeps the integer and text forms consistent, since each is set
            /// through its own property.
            /// </summary>
            [FieldEnum(FieldType.INTEGER)]
            VSSWriterErrorI,
            [FieldEnum(FieldType.TEXT)]
            VSSWriterError_LTHD,
            [FieldEnum(FieldType.INTEGER)]
            VSSWriterStateI,
            [FieldEnum(FieldType.TEXT)]
            VSSWriterState_LTHD
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field VSSWriterName_LTH { get { return new Field(_tableName, Fields.VSSWriterName_LTH); } }
        /// <summary>
        /// Like VSSWriterName_LTH above, each getter builds a new Field from the table name and the
        /// column enum on every access.
        /// </summary>
        public static Field VSSWriterId_LTH { get { return new Field(_tableName, Fields.VSSWriterId_LTH); } }
        public static Field VSSInstId_LTH { get { return new Field(_tableName, Fields.VSSInstId_LTH); } }
        public static Field VSSWriterErrorI { get { return new Field(_tableName, Fields.VSSWriterErrorI); } }
        public static Field VSSWriterError_LTHD { get { return new Field(_tableName, Fields.VSSWriterError_LTHD); } }
        public static Field VSSWriterStateI { get { return new Field(_tableName, Fields.VSSWriterStateI); } }
        public static Field VSSWriterState_LTHD { get { return new Field(_tableName, Fields.VSSWriterState_LTHD); } }
    }
}
