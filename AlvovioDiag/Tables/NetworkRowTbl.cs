using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per TCP connection or listener and per UDP listener, with the process that owns it.
    /// Protocol_LTH is "TCP" or "UDP"; UDP rows have no remote end and no state.
    /// </summary>
    public class NetworkRowTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            Protocol_LTH,

            [FieldEnum(FieldType.fstring)]
            LocalAddress_LTH,

            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            LocalPort_LTH,

            [FieldEnum(FieldType.fstring)]
            RemoteAddress_LTH,

            [FieldEnum(FieldType.fint32)]
            RemotePort_LTH,

            /// <summary>
            /// Holds a NetworkRow.NetworkState value; State_LTHD is its text.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            StateI,

            [FieldEnum(FieldType.fstring)]
            State_LTHD,

            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            ProcessId_LTH
        };

        private const String _tableName = "NetworkRowTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Protocol_LTH { get { return (new Field(_tableName, Fields.Protocol_LTH)); } }
        public static Field LocalAddress_LTH { get { return (new Field(_tableName, Fields.LocalAddress_LTH)); } }
        public static Field LocalPort_LTH { get { return (new Field(_tableName, Fields.LocalPort_LTH)); } }
        public static Field RemoteAddress_LTH { get { return (new Field(_tableName, Fields.RemoteAddress_LTH)); } }
        public static Field RemotePort_LTH { get { return (new Field(_tableName, Fields.RemotePort_LTH)); } }
        public static Field StateI { get { return (new Field(_tableName, Fields.StateI)); } }
        public static Field State_LTHD { get { return (new Field(_tableName, Fields.State_LTHD)); } }
        public static Field ProcessId_LTH { get { return (new Field(_tableName, Fields.ProcessId_LTH)); } }
    }
}
