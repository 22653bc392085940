/*
 * Describes an enum-flags view, shown by SdvData.EnumFlags, that is paired with a SQL select.
 * Setting EnumType rebuilds the list of enum members, storing each as its numeric value and a text
 * id. XmlObject then packages that list with a serializable form of Sql.
 */
using System;
using System.Collections.Generic;

using Alvovio.Diag.Tables;

using System.Windows.Forms;

namespace Alvovio.Diag.Framework.Views
{
    public class ScEnumFlagsView : SdvView
    {
        public Sql Sql { get; set; }
        public override string DisplayedBy
        {
            get { return "SdvData.EnumFlags"; }
        }

        public override object XmlObject
        {
            // Data holds the same list instance, not a copy, and a new SqlSelectSerialize is built
            // on each read.
            get { return new Data(new SqlSelectSerialize(Sql), EnumValues); }
        }
        public override string XmlAssembly { get { return "ScriptEngine.dll"; } }

        private List<Data.EnumValue> EnumValues = new List<Data.EnumValue>();

        Type _type;
        public Type EnumType
        {
            get { return _type; }
            // A type that is not an enum leaves the previous list in place. A member that fails to
            // convert, such as a negative value in a signed enum, shows a message box and is left
            // out while the rest are added.
            set
            {
                _type = value;

                if (_type.IsEnum)
                {
                    EnumValues.Clear();
                    foreach (Enum item in System.Enum.GetValues(_type))
                    {
                        try
                        {
                            EnumValues.Add(new Data.EnumValue(item));
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
        }

        public ScEnumFlagsView(Sql sql, Type enum_type, ObjectName source, string path)
        {
            Sql = sql;
            EnumType = enum_type;
            Source = source;
            Path = path;
        }

        [Serializable]
        public struct Data
        {
            public SqlSelectSerialize Sql;
            public List<EnumValue> EnumValues;

            internal Data(SqlSelectSerialize sql, List<EnumValue> values)
            {
                Sql = sql;
                EnumValues = values;
            }

            [Serializable]
            public struct EnumValue
            {
                public ulong value;
                public string name;

                /// <summary>
                /// For an enum FileFlags with the member Hidden = 2, value is 2 and name is
                /// "FileFlags_Hidden_LT".
                /// </summary>
                public EnumValue(Enum item)
                {
                    value = Convert.ToUInt64(item);
                    name = item.GetType().Name + "_" + item.ToString() + "_LT";
                }
            }
        }
    }
}
