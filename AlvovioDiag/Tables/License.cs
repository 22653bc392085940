/*
 * Maps a LicenseTbl row to a license record and works out from its Expiry how many whole days
 * remain. LoopkupLicense queries by product and name together, passing a prefilled License with
 * status "Not Licensed" to Lookup alongside the filter.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class License : TableRow<License, LicenseTbl>
    {
        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.Product)]
        public string Product { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.Source)]
        public string Source {get;set;}

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.Name)]
        public string Name { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.Version)]
        public string Version { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.StartDate)]
        public DateTime StartDate { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.EndDate)]
        public DateTime EndDate { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.Count)]
        public int Count { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.WarnPeriod)]
        public int WarnPeriod { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.GracePeriod)]
        public int GracePeriod { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.Expiry)]
        public DateTime Expiry { get; set; }

        [FieldPropertyAttribute(typeof(LicenseTbl), LicenseTbl.Fields.Status)]
        public string Status { get; set; }

        public int DaysLeft
        {
            get{
                // DateTime.MinValue marks an unset expiry, which is reported as zero days rather
                // than a huge negative count.
                if (Expiry == DateTime.MinValue)
                    return 0;
                double daysLeftD = Expiry.Subtract(DateTime.Today).TotalDays;
                // A time of day on Expiry rounds up: expiring today at 18:00 gives 0.75 days, so
                // 1, while expiring at midnight today gives 0.
                int daysLeft = (int)Math.Ceiling(daysLeftD);
                // Past expiries are clamped, for example yesterday's -1 becomes 0, so the result
                // never goes negative.
                if( daysLeft < 0)
                    daysLeft = 0;
                return daysLeft;
	        }
        }

        public static License LoopkupLicense(Db db, string product,  string name)
        {
            // This default carries the caller's product and name plus a MinValue expiry, so if it
            // is the object returned, its DaysLeft is 0.
            License license = new License();

            license.Product = product;
            license.Name = name;
            license.Status = "Not Licensed";
            license.Expiry = DateTime.MinValue;

            SqlWhere where = new SqlWhere();
            where.And(LicenseTbl.Product, SqlWhere.Operator.EQ, product);
            where.And(LicenseTbl.Name, SqlWhere.Operator.EQ, name);
            License dbLicense = License.Lookup(db , where, license );
            return dbLicense;
        }
    }

}
