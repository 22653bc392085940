using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Plain row view of RegistryKeyTbl, for lookups by column conditions.
    /// </summary>
    public class RegistryKeyRow : TableRow<RegistryKeyRow, RegistryKeyTbl>
    {
        [FieldProperty(typeof(RegistryKeyTbl), RegistryKeyTbl.Fields.UID_LTH)]
        public long UID { get; set; }

        [FieldProperty(typeof(RegistryKeyTbl), RegistryKeyTbl.Fields.ParentKey_LTH)]
        public long ParentKey { get; set; }

        [FieldProperty(typeof(RegistryKeyTbl), RegistryKeyTbl.Fields.HiveName_LTH)]
        public string HiveName { get; set; }

        [FieldProperty(typeof(RegistryKeyTbl), RegistryKeyTbl.Fields.Path_LTH)]
        public string Path { get; set; }

        [FieldProperty(typeof(RegistryKeyTbl), RegistryKeyTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(RegistryKeyTbl), RegistryKeyTbl.Fields.Exists_LTHD)]
        public bool Exists { get; set; }
    }
}
