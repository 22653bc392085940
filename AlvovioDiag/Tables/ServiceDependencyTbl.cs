using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Dependencies between services: each row names a service, another service it is linked to and
    /// which way the link goes.
    /// </summary>
    public class ServiceDependencyTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            ServiceName_LTH,

            [FieldEnum(FieldType.fstring)]
            DependencyName_LTH,

            [FieldEnum(FieldType.fint32)]
            TypeI,

            [FieldEnum(FieldType.fstring)]
            Type_LTHD
        };

        /// <summary>
        /// UsedBy: the other service depends on this one. DependsOn: this service depends on the
        /// other one.
        /// </summary>
        public enum Type
        {
            UsedBy		= 0,
            DependsOn	= 1
        };

        private const String _tableName = "ServiceDependencyTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ServiceName_LTH { get { return (new Field(_tableName, Fields.ServiceName_LTH)); } }
        public static Field DependencyName_LTH { get { return (new Field(_tableName, Fields.DependencyName_LTH)); } }
        public static Field TypeI { get { return (new Field(_tableName, Fields.TypeI)); } }
        public static Field Type_LTHD { get { return (new Field(_tableName, Fields.Type_LTHD)); } }
    }
}
