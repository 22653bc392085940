using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// DCOM application settings, one row for each application.
    /// </summary>
    public class DCOMTbl : Table
    {
        private const String _tableName = "DCOMTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR)]
                 AppID_LTH = 0,
            [FieldEnum(FieldType.INT)]
                 AuthenticationLevel_LTH,
            [FieldEnum(FieldType.STR)]
                 Caption_LTH,
            [FieldEnum(FieldType.STR)]
                 CustomSurrogate_LTH,
            [FieldEnum(FieldType.STR)]
                 Description_LTH,
            [FieldEnum(FieldType.STR)]
                 EnableAtStorageActivation_LTH,
            [FieldEnum(FieldType.STR)]
                 LocalService_LTH,
            [FieldEnum(FieldType.STR)]
                 RemoteServerName_LTH,
            [FieldEnum(FieldType.STR)]
                 RunAsUser_LTH,
            [FieldEnum(FieldType.STR)]
                 ServiceParameters_LTH,
            [FieldEnum(FieldType.STR)]
                 SettingID_LTH,
            [FieldEnum(FieldType.STR)]
                 UseSurrogate_LTH
        };

        public static Field AppID_LTH { get { return new Field(_tableName, Fields.AppID_LTH); } }
        public static Field AuthenticationLevel_LTH { get { return new Field(_tableName, Fields.AuthenticationLevel_LTH); } }
        public static Field Caption_LTH { get { return new Field(_tableName, Fields.Caption_LTH); } }
        public static Field CustomSurrogate_LTH { get { return new Field(_tableName, Fields.CustomSurrogate_LTH); } }
        public static Field Description_LTH { get { return new Field(_tableName, Fields.Description_LTH); } }
        public static Field EnableAtStorageActivation_LTH { get { return new Field(_tableName, Fields.EnableAtStorageActivation_LTH); } }
        public static Field LocalService_LTH { get { return new Field(_tableName, Fields.LocalService_LTH); } }
        public static Field RemoteServerName_LTH { get { return new Field(_tableName, Fields.RemoteServerName_LTH); } }
        public static Field RunAsUser_LTH { get { return new Field(_tableName, Fields.RunAsUser_LTH); } }
        public static Field ServiceParameters_LTH { get { return new Field(_tableName, Fields.ServiceParameters_LTH); } }
        public static Field SettingID_LTH { get { return new Field(_tableName, Fields.SettingID_LTH); } }
        public static Field UseSurrogate_LTH { get { return new Field(_tableName, Fields.UseSurrogate_LTH); } }

        public DCOMTbl()
        {
        }
    }
}
