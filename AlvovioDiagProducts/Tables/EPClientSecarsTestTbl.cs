using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Results of asking a management server "hello,secars" on one address and port.
    /// </summary>
    public class EPClientSecarsTestTbl : Table
    {
        private const String _tableName = "EPClientSecarsTestTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// OK when the server answered as expected. Success and Pass are the same as OK, Fail the
        /// same as Failed.
        /// </summary>
        public enum ResultType
        {
            OK = 0,
            Success = OK,
            Pass = OK,
            Failed,
            Fail = Failed
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR)]
                 Address_LTH,
            [FieldEnum(FieldType.INT)]
                 Port_LTH,
            [FieldEnum(FieldType.STR)]
                 Response_LTH,
            [FieldEnum(FieldType.INT)]
                 ResultI,
            [FieldEnum(FieldType.STR)]
                 Result_LTHD
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field Address_LTH { get { return new Field(_tableName, Fields.Address_LTH); } }
        public static Field Port_LTH { get { return new Field(_tableName, Fields.Port_LTH); } }
        public static Field Response_LTH { get { return new Field(_tableName, Fields.Response_LTH); } }
        public static Field ResultI { get { return new Field(_tableName, Fields.ResultI); } }
        public static Field Result_LTHD { get { return new Field(_tableName, Fields.Result_LTHD); } }

        public EPClientSecarsTestTbl()
        {
        }
    }
}
