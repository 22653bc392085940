using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A port the console is configured to use.
    /// </summary>
    public class SEPMConfigPort : TableRow<SEPMConfigPort, SEPMConfigPortsTbl>
    {
        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.Product_LTH)]
        public string Product { get; set; }

        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.Source_LTH)]
        public string Source { get; set; }

        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.PortName_LTH)]
        public string PortName { get; set; }

        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.Port_LTH)]
        public int Port { get; set; }

        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.PortType_LTH)]
        public string PortType { get; set; }

        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.PortSide_LTHD)]
        public string PortSide { get; set; }

        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.PortState_LTHD)]
        public string PortState { get; set; }

        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.OwningExe_LTH)]
        public string OwningExe { get; set; }

        [FieldProperty(typeof(SEPMConfigPortsTbl), SEPMConfigPortsTbl.Fields.UseType_LTH)]
        public string UseType { get; set; }

        public SEPMConfigPort()
        {
        }

        /// <summary>
        /// The port named portName of product; throws NullReferenceException when there is none.
        /// </summary>
        public static SEPMConfigPort LookupConfigPort(Db db, string product, string portName)
        {
            SqlWhere where = new SqlWhere();
            where.And(SEPMConfigPortsTbl.Product_LTH, SqlWhere.Operator.Equal, product);
            where.And(SEPMConfigPortsTbl.PortName_LTH, SqlWhere.Operator.Equal, portName);
            return Lookup(db, where);
        }

        /// <summary>
        /// Every port of product, in the order they were written.
        /// </summary>
        public static List<SEPMConfigPort> LookupProductConfigPorts(Db db, string product)
        {
            SqlWhere where = new SqlWhere();
            where.And(SEPMConfigPortsTbl.Product_LTH, SqlWhere.Operator.Equal, product);
            return new List<SEPMConfigPort>(LookupList(db, where));
        }
    }
}
