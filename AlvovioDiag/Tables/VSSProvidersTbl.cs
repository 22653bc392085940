/*
 * Maps VSS provider rows. Each VSSProviders object carries a name, an id, a type and a version as
 * strings, each bound by attribute to a VSSProvidersTbl column. VSSProvidersTbl supplies the table
 * name and the Field handles for queries.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class VSSProviders : TableRow<VSSProviders, VSSProvidersTbl>
    {
        [FieldProperty(typeof(VSSProvidersTbl), VSSProvidersTbl.Fields.VSSProviderName_LTH)]
        public string Name { get; set; }

        /// <summary>
        /// Kept as a string rather than a Guid, so the stored form is exactly the text the row was
        /// given.
        /// </summary>
        [FieldProperty(typeof(VSSProvidersTbl), VSSProvidersTbl.Fields.VSSProviderId_LTH)]
        public string Id { get; set; }

        [FieldProperty(typeof(VSSProvidersTbl), VSSProvidersTbl.Fields.VSSProviderType_LTH)]
        public string ProviderType { get; set; }

        /// <summary>
        /// The version is also text, so comparing or sorting goes by characters; for example,
        /// "10.0" sorts before "9.0".
        /// </summary>
        [FieldProperty(typeof(VSSProvidersTbl), VSSProvidersTbl.Fields.VSSProviderVersion_LTH)]
        public string Version { get; set; }
    }

    public class VSSProvidersTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "VSSProvidersTbl";

        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums

        public enum Fields
        {
            /// <summary>
            /// Every column here is flagged FieldIndex.LOOKUP. The trailing comma after the last
            /// member is legal C# and adds no member.
            /// </summary>
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            VSSProviderName_LTH,
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            VSSProviderId_LTH,
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            VSSProviderType_LTH,
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            VSSProviderVersion_LTH,
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field VSSProviderName_LTH { get { return new Field(_tableName, Fields.VSSProviderName_LTH); } }
        public static Field VSSProviderId_LTH { get { return new Field(_tableName, Fields.VSSProviderId_LTH); } }
        public static Field VSSProviderType_LTH { get { return new Field(_tableName, Fields.VSSProviderType_LTH); } }
        public static Field VSSProviderVersion_LTH { get { return new Field(_tableName, Fields.VSSProviderVersion_LTH); } }
    }
}
