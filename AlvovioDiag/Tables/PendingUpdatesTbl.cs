using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Files and keys waiting for a reboot: a source, its rename destination (empty for a delete) and
    /// the kind of update.
    /// </summary>
    public class PendingUpdatesTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            Source_LTH,

            [FieldEnum(FieldType.fstring)]
            Destination_LTH,

            [FieldEnum(FieldType.fstring)]
            UpdateType_LTH
        };

        private const String _tableName = "PendingUpdatesTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Source_LTH { get { return (new Field(_tableName, Fields.Source_LTH)); } }
        public static Field Destination_LTH { get { return (new Field(_tableName, Fields.Destination_LTH)); } }
        public static Field UpdateType_LTH { get { return (new Field(_tableName, Fields.UpdateType_LTH)); } }
    }
}
