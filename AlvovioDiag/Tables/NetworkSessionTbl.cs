using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Sessions that other computers hold on this computer's server service.
    /// </summary>
    public class NetworkSessionTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            Computer_LTH,

            [FieldEnum(FieldType.fstring)]
            User_LTH,

            [FieldEnum(FieldType.fstring)]
            Transport_LTH,

            [FieldEnum(FieldType.fstring)]
            ClientType_LTH,

            [FieldEnum(FieldType.fint32)]
            Opens_LTH,

            [FieldEnum(FieldType.fint32)]
            ActiveSecs_LTH,

            [FieldEnum(FieldType.fint32)]
            IdleSecs_LTH
        };

        private const String _tableName = "NetworkSessionTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Computer_LTH { get { return (new Field(_tableName, Fields.Computer_LTH)); } }
        public static Field User_LTH { get { return (new Field(_tableName, Fields.User_LTH)); } }
        public static Field Transport_LTH { get { return (new Field(_tableName, Fields.Transport_LTH)); } }
        public static Field ClientType_LTH { get { return (new Field(_tableName, Fields.ClientType_LTH)); } }
        public static Field Opens_LTH { get { return (new Field(_tableName, Fields.Opens_LTH)); } }
        public static Field ActiveSecs_LTH { get { return (new Field(_tableName, Fields.ActiveSecs_LTH)); } }
        public static Field IdleSecs_LTH { get { return (new Field(_tableName, Fields.IdleSecs_LTH)); } }
    }
}
