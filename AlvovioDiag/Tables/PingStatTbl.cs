using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per pinged host: its name, the address that answered, the round trip time in
    /// milliseconds and Success or Failure.
    /// </summary>
    public class PingStatTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fstring)]
            Address_LTH,

            [FieldEnum(FieldType.fstring)]
            TripTime_LTH,

            [FieldEnum(FieldType.fstring)]
            Status_LTH
        };

        private const String _tableName = "PingStatTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field Address_LTH { get { return (new Field(_tableName, Fields.Address_LTH)); } }
        public static Field TripTime_LTH { get { return (new Field(_tableName, Fields.TripTime_LTH)); } }
        public static Field Status_LTH { get { return (new Field(_tableName, Fields.Status_LTH)); } }
    }
}
