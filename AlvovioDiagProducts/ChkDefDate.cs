/*
 * Reports how current the SMSMSE virus definitions are, as a series of single-column report tests.
 * Run calls four steps in a fixed order: a SEP install check, reading the current definition date
 * and revision from collected registry values into the shared _CurrentDef, reporting the last
 * LiveUpdate attempt, and grading the definition age. The grading step reads _CurrentDef, so it
 * must run after CurrentDefs. It also rewrites _Title, so Title gives its final value only after
 * Run. Lookup failures are swallowed and shown as "unknown" tests instead of stopping the run.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

/// <summary>
/// This test check the definitions date on the computer.
/// It will only run on the computer and if SMSMSE	is installed.
/// </summary>
namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Holds the definitions read from the registry; IsValid stays false, Rev 0 and Date at
    /// default(DateTime) until CurrentDefs reads a date.
    /// </summary>
    class CurrentDef
    {
        internal DateTime Date { get; set; }
        internal int Rev { get; set; }
        internal bool IsValid { get; set; }
        internal CurrentDef()
        {
            this.IsValid = false;
            this.Rev = 0;
        }

    }

    public class ChkDefDate : Reporter
    {
        private bool _IsSepInstalled;
        private string _SepVersion;

        /// <summary>
        /// Resource key for the result title. It keeps this unknown key unless TestDefDate reaches
        /// its grading, which switches it to the current or not-current key.
        /// </summary>
        private string _Title = "SMSMSEDefsUnknown_LT";

        private CurrentDef _CurrentDef = new CurrentDef();

        public override string ShortName
        {
            get { return SMSMSE.ProductShortName; }
        }

        /// <summary>
        /// REQUIRED: DETERMINES DIAGNOSTIC CATEGORY
        /// </summary>
        /// 
        public override Alvovio.Diag.Tables.SdProdScanTbl.CategoryType Category
        {
            get { return Alvovio.Diag.Tables.SdProdScanTbl.CategoryType.Security;}
        }

        /// <summary>
        /// REQUIRED: SHOWN IN HEADER OF RESULTS
        /// </summary>
        public override string Overview
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// REQUIRED: SHOWN AT THE BOTTOM OF THE RESULTS 
        /// WHEN NOT EVERYTHING IS OK
        /// </summary>
        public override string Problem
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// OPTIONAL: SETS THE TITLE AT TOP OF RESULTS
        /// IF NOT SET, SDK WILL TRY TO LOOKUP BY RESOURCE
        /// USING pluginName_shortName_title
        /// (COMPANY_shortName_title IF NO PLUGIN NAME)
        /// </summary>
        public override string Title
        {
            get { return _Title; }
        }

        /// <summary>
        /// LIST KB WITH DETAILED EXPLANATION OF PROBLEM
        /// </summary>
        public override List<RptKb> RptKbList
        {
            get
            {
                ObjectName objName;
                List<RptKb> rptKbList = new List<RptKb>();
                // A new one-entry list is built on every read of the property.
                objName = new ObjectName(this, ShortName);
                rptKbList.Add(new RptKb("SMSMSEKbOldDefs_LT",
                    objName, 0, "SMSMSE has old defs", "TECH196208"));
                return rptKbList;
            }
        }
        /// <summary>
        /// TestDefDate depends on _CurrentDef being filled by CurrentDefs first. The command
        /// returns Success whatever the tests find; the grade goes into Status and the added tests
        /// instead.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            ChkIfSepInstalled();
            CurrentDefs();
            LastLUCheck();
            TestDefDate();

            return SdCmdTbl.Status.Success;
        }

        private void ChkIfSepInstalled()
        {
            string testName = "IsSepInstalled";

            // Check if SEP is installed
            string sepProd = SdProd.ProductShortName.SEPServer.ToString();


            _IsSepInstalled = Alvovio.Diag.Tables.SdProd.IsInstalled(Db, sepProd);

            if (_IsSepInstalled)
            {
                _SepVersion = Alvovio.Diag.Tables.SdProd.GetVersion(Db, sepProd);
                AddTest(new RptTestSingleCol(testName,
                    SdRptTbl.StatusType.Info,
                    String.Format("Alvovio Endpoint Protection v{0} is installed.", _SepVersion)));
            }
            else
            {
                AddTest(new RptTestSingleCol(testName,
                    SdRptTbl.StatusType.Info,
                    "Alvovio Endpoint Protection is not installed."));
            }
        }

        private void CurrentDefs()
        {
            ScriptItem scriptItem;
            string testName = "CurrentDef";

            try
            {
                // The date alone makes the definitions valid. The revision is read only when the
                // date item exists, and if its lookup throws after IsValid was set, the
                // definitions stay valid with Rev left at 0.
                if (ScriptItemList.TryGetValue("VirusDefinitionDateFileTime", out scriptItem))
                {
                    _CurrentDef.Date = StRegValue.Lookup(Db, ((ScRegValue)scriptItem).Uid).FiletimeValue;
                    _CurrentDef.IsValid = true;

                    if (ScriptItemList.TryGetValue("VirusDefinitionVersionUint", out scriptItem))
                    {
                        _CurrentDef.Rev = StRegValue.Lookup(Db, ((ScRegValue)scriptItem).Uid).IntValue;                       
                    }                    
                }
            }
            catch (Exception) {}

            if (_CurrentDef.IsValid)
            {
                AddTest(new RptTestSingleCol(testName,
                    SdRptTbl.StatusType.Info,
                    String.Format("Current definitions are: {0} Rev: {1} ", _CurrentDef.Date.ToShortDateString(),
                                                                            _CurrentDef.Rev.ToString()
                                                                            )));

            }
            else
            {
                AddTest(new RptTestSingleCol(testName,
                    SdRptTbl.StatusType.Info,
                    "Current definitions are unknown."));
            }
        }


        /// <summary>
        /// Last LiveUpdate attempt
        /// </summary>
        private void LastLUCheck()
        {
            ScriptItem scriptItem;
            string msg = "Last LiveUpdate attempt is unknown.";

            try
            {
                if (ScriptItemList.TryGetValue("LastTime", out scriptItem))
                {
                    DateTime updt;
                    updt = (StRegValue.Lookup(Db,
                       ((ScRegValue)scriptItem).Uid)).FiletimeValue;
                    // The stored time is converted to UTC before printing. Without the LastTime
                    // item, or on any lookup error, the default unknown message is reported.
                    msg = "Last LiveUpdate attempt was at " + updt.ToUniversalTime().ToString();
                }
            }
            catch (Exception) {}
            AddTest(new RptTestSingleCol("LastLuCheck",
                       SdRptTbl.StatusType.Info,  
                       msg));
        }

        private void TestDefDate()
        {
            string testName = "DefsOld";
            bool defsTested = false;
            if (_CurrentDef.IsValid)
            {
                try 
                {
                    DateTime scanDate;
                    // Age is measured against the creation date of the scan database rather than
                    // the current clock.
                    scanDate = Alvovio.Diag.Framework.App.Current.Sdb.Settings.DateCreated; 
                    TimeSpan diff = scanDate.Subtract(_CurrentDef.Date);

                    // The day count in the message is truncated, so 4.9 days prints as 4.
                    string msg = string.Format("{0} definitions are {1} days old.",
                        Alvovio.Diag.Tables.SdProdVar.Get<string>(Db, SMSMSE.ProductShortName), ((int)diff.TotalDays).ToString());
        
                    Status = SdRptTbl.StatusType.Ok;
                    // The thresholds are strict. More than 5 days is Red, more than 3 up to 5 is
                    // Yellow, and 3 or less, including a negative difference, stays Ok. Example: a
                    // scan on the 10th at noon with definitions from the 6th at noon gives 4.0
                    // days, which is Yellow.
                    if (diff.TotalDays > 5)
                    {
                        Status = SdRptTbl.StatusType.Red;
                    }
                    else if (diff.TotalDays > 3)
                    {
                        Status = SdRptTbl.StatusType.Yellow;
                    }
                    AddTest(new RptTestSingleCol(testName, Status, msg));                    

                    if (Status == SdRptTbl.StatusType.Ok)
                    {
                        _Title = "SMSMSEDefsCurrent_LT";
                    }
                    else
                    {
                        _Title = "SMSMSEDefsNotCurrent_LT";
                        // Only Yellow or Red results send a ping, and it carries the unrounded day
                        // count.
                        TestStatus.SendPing(Status, "SMSMSE", "Total_Days", diff.TotalDays.ToString());
                    }
                    defsTested = true;
                }
                catch (System.Exception ex)
                {
                    // If the exception comes before defsTested is set, the Warning test below is
                    // added as well.
                    TestStatus.SendPing(SdRptTbl.StatusType.Warning, "SMSMSE", "TestDefDate.DefsOld.Exception", ex.Message);
                }
            }

            // Reached when the definitions were never valid or grading threw before completing.
            if (!defsTested)
            {
                AddTest(new RptTestSingleCol(testName, SdRptTbl.StatusType.Warning, "Current definitions are unknown."));
            }
        }
    }
}
