using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The customer's details stored in the report when it is saved (AppUi.Save) and shown when
    /// it is opened again.
    /// </summary>
    public class CustomerInfo : TableRow<CustomerInfo, CustomerInfoTbl>
    {
        /// <summary>
        /// The fields of the save screen, one per property below.
        /// </summary>
        public enum CustomerInfoType
        {
            EndUserName,
            EndUserCo,
            CaseName,
            Contact,
            SystemProblem
        }

        [FieldProperty(typeof(CustomerInfoTbl), CustomerInfoTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(CustomerInfoTbl), CustomerInfoTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(CustomerInfoTbl), CustomerInfoTbl.Fields.Company_LTH)]
        public string Company { get; set; }

        [FieldProperty(typeof(CustomerInfoTbl), CustomerInfoTbl.Fields.Case_LTH)]
        public string Case { get; set; }

        [FieldProperty(typeof(CustomerInfoTbl), CustomerInfoTbl.Fields.Contact_LTH)]
        public string Contact { get; set; }

        [FieldProperty(typeof(CustomerInfoTbl), CustomerInfoTbl.Fields.Issue_LTH)]
        public string Issue { get; set; }

        public CustomerInfo()
        {
        }

        /// <summary>
        /// The details saved last; null when none were given.
        /// </summary>
        public static CustomerInfo Lookup(Db db)
        {
            foreach (CustomerInfo info in LookupList(db, new SqlWhere(),
                new KeyValuePair<Field, SqlInst.OrderBy>(CustomerInfoTbl.RowId, SqlInst.OrderBy.desc)))
                return info;
            return null;
        }
    }
}
