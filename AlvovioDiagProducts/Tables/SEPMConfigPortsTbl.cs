using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Ports the console is configured to use, read from its server.xml, ROOT.xml and
    /// conf.properties (ScConfigPorts).
    /// </summary>
    public class SEPMConfigPortsTbl : Table
    {
        private const String _tableName = "SEPMConfigPortsTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 Product_LTH = 0,
            [FieldEnum(FieldType.STR)]
                 Source_LTH,
            [FieldEnum(FieldType.STR)]
                 PortName_LTH,
            [FieldEnum(FieldType.INT)]
                 Port_LTH,
            [FieldEnum(FieldType.STR)]
                 PortType_LTH,
            [FieldEnum(FieldType.STR)]
                 PortSide_LTHD,
            [FieldEnum(FieldType.STR)]
                 PortState_LTHD,
            [FieldEnum(FieldType.STR)]
                 OwningExe_LTH,
            [FieldEnum(FieldType.STR)]
                 UseType_LTH
        };

        public static Field Product_LTH { get { return new Field(_tableName, Fields.Product_LTH); } }
        public static Field Source_LTH { get { return new Field(_tableName, Fields.Source_LTH); } }
        public static Field PortName_LTH { get { return new Field(_tableName, Fields.PortName_LTH); } }
        public static Field Port_LTH { get { return new Field(_tableName, Fields.Port_LTH); } }
        public static Field PortType_LTH { get { return new Field(_tableName, Fields.PortType_LTH); } }
        public static Field PortSide_LTHD { get { return new Field(_tableName, Fields.PortSide_LTHD); } }
        public static Field PortState_LTHD { get { return new Field(_tableName, Fields.PortState_LTHD); } }
        public static Field OwningExe_LTH { get { return new Field(_tableName, Fields.OwningExe_LTH); } }
        public static Field UseType_LTH { get { return new Field(_tableName, Fields.UseType_LTH); } }

        public SEPMConfigPortsTbl()
        {
        }
    }
}
