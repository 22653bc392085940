/*
 * Describes the columns of DbOpenAtCloseTbl: Source as UnicodeString and UsingAnotherConnection as
 * Boolean. The static ToString returns the table name, and each static Field property builds a new
 * Field that joins that name to its enum member on every read.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class DbOpenAtCloseTbl: Table
    {
        private const string _tableName = "DbOpenAtCloseTbl";

        public static new string ToString()
        {
            return(_tableName);
        }

        new public Fields Columns
        {
            get; private set;
        }

        public enum Fields
        {
            [FieldEnumAttribute(FieldType.UnicodeString)]
            Source,

            [FieldEnumAttribute(FieldType.Boolean)]
            UsingAnotherConnection,
        }

        public static Field Source
        {
            get{ return (new Field(_tableName, Fields.Source));}
        }

        public static Field UsingAnotherConnection
        {
            get{ return (new Field(_tableName, Fields.UsingAnotherConnection));}
        }
    }
}
