/*
 * Maps one row of SmrFileTbl onto typed properties and reads all rows ordered by name. Each
 * property carries a FieldProperty that names its column, and SmrType and Status each map to two
 * columns, one integer and one text. Status borrows the StatusType enum from SmrLpFileTbl, so both
 * tables use one status scale.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SmrFile : TableRow<SmrFile, SmrFileTbl>
    {
        // Primary Key
        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.FileIdFK)]
        public long FileId { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.SmrTypeI, SmrFileTbl.Fields.SmrType)]
        public Smr.ProgramType SmrType { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.Name)]
        public string Name { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.StatusI, SmrFileTbl.Fields.Status_LTHD)]
        public SmrLpFileTbl.StatusType Status { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.SmrTarget)]
        public string SmrTarget { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.SmrDisposition)]
        public string SmrDisposition { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.SmrReason)]
        public string SmrReason { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.SmrRecommendedAction)]
        public string SmrRecommendedAction { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.SmrMD5)]
        public string SmrMD5 { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.SmrSHA256)]
        public string SmrSHA256 { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.FileCompany)]
        public string FileCompany { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.FileProduct)]
        public string FileProduct { get; set; }

        [FieldProperty(typeof(SmrFileTbl), SmrFileTbl.Fields.FileVersion)]
        public string FileVersion { get; set; }

        public SmrFile()
        {
        }

        /// <summary>
        /// Sets only FileId and SmrType. RowId stays 0, the strings stay null, and Status stays
        /// NotTested, which is the StatusType member with value 0.
        /// </summary>
        public SmrFile(long fileId, Smr.ProgramType smrType)
        {
            FileId = fileId;
            SmrType = smrType;
        }

        /// <summary>
        /// Builds a query on the table named by SmrFileTbl.ToString() and orders it by Name
        /// ascending. It applies no filter, so every row comes back, wrapped in a new list.
        /// </summary>
        public static List<SmrFile> LookupListSorted(Db db)
        {
            Sql sql = new Sql(db, SmrFileTbl.ToString());
            sql.AddOrderBy(SmrFileTbl.Name, Framework.Sql.OrderBy.Ascending);
            return (new List<SmrFile>(LookupList(sql)));
        }
    }
}
