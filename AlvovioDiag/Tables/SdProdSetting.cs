using System;
using System.Data;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A product setting: a state, or a value of another type such as a date kept as ticks.
    /// </summary>
    public class SdProdSetting : TableRow<SdProdSetting, SdProdSettingTbl>
    {
        [FieldProperty(typeof(SdProdSettingTbl), SdProdSettingTbl.Fields.LookupName)]
        public string LookupName { get; set; }

        [FieldProperty(typeof(SdProdSettingTbl), SdProdSettingTbl.Fields.ShortNameFK)]
        public string ShortName { get; set; }

        [FieldProperty(typeof(SdProdSettingTbl), SdProdSettingTbl.Fields.TypeI, SdProdSettingTbl.Fields.Type_LTHD)]
        public SdProdSettingTbl.Type Type { get; set; }

        [FieldProperty(typeof(SdProdSettingTbl), SdProdSettingTbl.Fields.StateI, SdProdSettingTbl.Fields.State_LTHD)]
        public SdProdSettingTbl.State State { get; set; }

        [FieldProperty(typeof(SdProdSettingTbl), SdProdSettingTbl.Fields.Value)]
        public string Value { get; set; }

        public SdProdSetting()
        {
        }

        public SdProdSetting(string lookupName, SdProdSettingTbl.State state, string shortName)
        {
            LookupName = lookupName;
            Type = SdProdSettingTbl.Type.State;
            State = state;
            ShortName = shortName;
        }

        public SdProdSetting(string lookupName, string value, string shortName, SdProdSettingTbl.Type type)
        {
            LookupName = lookupName;
            Value = value;
            ShortName = shortName;
            Type = type;
        }

        /// <summary>
        /// The setting lookupName as T: its State for a state setting, the local time of its
        /// ticks for a date. A setting that is not there gives default(T).
        /// </summary>
        public static T Get<T>(Db db, string lookupName)
        {
            Sql<SdProdSettingTbl> sql = new Sql<SdProdSettingTbl>(db);
            sql.AddFields(new Field[] { SdProdSettingTbl.TypeI, SdProdSettingTbl.StateI, SdProdSettingTbl.Value });
            sql.Where.And(SdProdSettingTbl.LookupName, SqlWhere.Operator.Equal, lookupName);
            DataTable dt = sql.ExecuteRows();
            if (dt.Rows.Count == 0)
                return default(T);
            DataRow row = dt.Rows[0];
            switch ((SdProdSettingTbl.Type)SdConvert.ChangeType<int>(row[0]))
            {
                case SdProdSettingTbl.Type.State:
                    return SdConvert.ChangeType<T>(SdConvert.ChangeType<int>(row[1]));
                case SdProdSettingTbl.Type.DateTime:
                    DateTime time = new DateTime(SdConvert.ChangeType<long>(row[2].ToString(), 0L));
                    return SdConvert.ChangeType<T>(time.ToLocalTime().ToString());
                default:
                    return default(T);
            }
        }
    }
}
