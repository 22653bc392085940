using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for the network services of the computer (the services file): each service name
    /// with its port and protocol.
    /// </summary>
    public class NetworkServicesTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            [FieldEnum(FieldType.Text, FieldIndex.Normal)]
            NWServiceName_LTH,

            [FieldEnum(FieldType.Integer)]
            PortNumber_LTH,

            /// <summary>
            /// "tcp" or "udp".
            /// </summary>
            [FieldEnum(FieldType.Text)]
            NWServiceProtocol_LTH,
        };

        private const String _tableName = "NetworkServicesTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field NWServiceName_LTH { get { return (new Field(_tableName, Fields.NWServiceName_LTH)); } }
        public static Field PortNumber_LTH { get { return (new Field(_tableName, Fields.PortNumber_LTH)); } }
        public static Field NWServiceProtocol_LTH { get { return (new Field(_tableName, Fields.NWServiceProtocol_LTH)); } }
    }
}
