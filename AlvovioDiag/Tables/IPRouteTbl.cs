using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
     public class IPRouteTbl : Table
     {
         private const String _tableName = "IPRouteTbl";

         public new static String ToString()
         {
             return _tableName;
         }

         public Fields Columns { get; private set; }
         public enum Fields
         {
             [FieldEnum(FieldType.STR)]
                Protocol_LTH = 0,
             [FieldEnum(FieldType.STR)]
                Destination_LTH = 1,
             [FieldEnum(FieldType.STR)]
                Netmask_LTH = 2,
             [FieldEnum(FieldType.STR)]
                NextHop_LTH = 3,
             [FieldEnum(FieldType.INT)]
                InterfaceIndex_LTH = 4,
             [FieldEnum(FieldType.STR)]
                RoutingProtocol_LTH = 5
         };

         public static Field Protocol_LTH { get { return new Field(_tableName, Fields.Protocol_LTH); } }
         public static Field Destination_LTH { get { return new Field(_tableName, Fields.Destination_LTH); } }
         public static Field Netmask_LTH { get { return new Field(_tableName, Fields.Netmask_LTH); } }
         public static Field NextHop_LTH { get { return new Field(_tableName, Fields.NextHop_LTH); } }
         public static Field InterfaceIndex_LTH { get { return new Field(_tableName, Fields.InterfaceIndex_LTH); } }
         public static Field RoutingProtocol_LTH { get { return new Field(_tableName, Fields.RoutingProtocol_LTH); } }

         public IPRouteTbl()
         {
         }
     }
}
