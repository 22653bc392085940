/*
 * Checks whether the share names C$, ADMIN$ and IPC$ appear in the collected network share table,
 * and adds one Present or NotPresent row per name to a single two-column test. Run adds up the
 * failures returned by CheckShare and turns that count into the test status and the title key, so
 * Title only reflects the outcome after Run has executed.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;
using SdSql = Alvovio.Diag.Framework.Sql;


namespace Alvovio.Diag.Products
{
    public class RPI_ChkNetworkShares : Reporter
    {
        /// <summary>
        /// Holds the default title key until Run overwrites it with the Ok, Warning or Error key;
        /// the Title getter returns whatever was stored last.
        /// </summary>
        private string _Title = "EPClient_RPI_ChkNetworkShares_Title_LT";

        public override string ShortName
        {
            get { return "EPClient"; }
        }
        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.Repair; }
        }
        public override string Overview
        {
            get { return "EPClient_RPI_ChkNetworkShares_Overview_LT"; }
        }
        public override string Problem
        {
            get { return string.Empty; }
        }
        public override string Title
        {
            get { return _Title; }
        }
        public override List<RptKb> RptKbList
        {
            get
            {
                return new List<RptKb>
                {
                    NewKb("EPClient_RPI_ChkNetworkSharesKBTitle_LT", 0, "", "TECH91905")
                };
            }
        }

        public override SdCmdTbl.Status Run()
        {
            RptTestMultipleCol test = new RptTestMultipleCol("ChkNetworkShare", "Network Share Information",
                new List<TestColHeader> 
                { 
                    new TestColHeader("Share Name"),
                    new TestColHeader("Share Status")				
                });
            // Unknown is only a starting value; every branch below replaces it.
            test.Status = SdRptTbl.StatusType.Unknown;

            int StatusError = 0;
            StatusError += CheckShare(test, "C$");
            StatusError += CheckShare(test, "ADMIN$");
            StatusError += CheckShare(test, "IPC$");

            // Each CheckShare call returns 0 or 1, so the sum runs from 0 to 3. All three missing
            // gives 3 and Error, one or two missing gives Warning, and none missing gives Ok.
            if (StatusError >= 3)
            {
                test.Status = SdRptTbl.StatusType.Error;
                _Title = "EPClient_RPI_ChkNetworkShares_TitleErr_LT";
            }
            else if (StatusError > 0)
            {
                test.Status = SdRptTbl.StatusType.Warning;
                _Title = "EPClient_RPI_ChkNetworkShares_TitleWrn_LT";

            }
            else
            {
                test.Status = SdRptTbl.StatusType.Ok;
                _Title = "EPClient_RPI_ChkNetworkShares_TitleOk_LT";
            }


            AddTest(test);
            return SdCmdTbl.Status.Ok;
        }

        /// <summary>
        /// Check if sharename is present
        /// </summary>
        private int CheckShare(RptTestMultipleCol test, string ShareName)
        {
            // Starts as a failure and is cleared only when the query completes, so presence is
            // judged by whether the query throws, not by the value it returns. An exception adds
            // an Error row and leaves the 1 in place.
            int StatusError = 1;
            try
            {
                SdSql SQL = new SdSql(Db, NetworkShareTbl.ToString());
                SQL.AddField(NetworkShareTbl.Name_LTH);
                SQL.Where.And(NetworkShareTbl.Name_LTH, SqlWhere.Operator.Equal, ShareName);
                string n = SQL.ExecuteScalar<string>();

                test.AddTestRow(new TestRow(SdRptTbl.StatusType.Ok, new string[] { ShareName, "Present_LT" }));

                StatusError = 0;
            }
            catch (Exception)
            {
                test.AddTestRow(new TestRow(SdRptTbl.StatusType.Error, new string[] { ShareName, "NotPresent_LT" }));
            }
            return StatusError;
        }
    }
}
