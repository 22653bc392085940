/*
 * Checks two named licenses of the SMSMSE product in the scan database and reports them together
 * as one multi-column test. Run builds the column headers and calls CheckLicense once per license
 * to append a row, then registers the test. CheckLicense also sets the shared _Title that the
 * Title property returns.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products {
  public class ChkLic : Reporter {

    #region Public Properties
    public override string ShortName { get { return "SMSMSE"; } }

    public override SdProdScanTbl.CategoryType Category {
      get {
        return SdProdScanTbl.CategoryType.Configuration;
      }
    }

    public override string Overview { get { return string.Empty; } }


    public override string Problem { get { return string.Empty; } }

    public override string Title { get { return _Title; } }

    public override List<RptKb> RptKbList {

      get {

        ObjectName objName = new ObjectName(this,this.ShortName);

        List<RptKb> KbList = new List<RptKb>();

        KbList.Add(new RptKb("SMSMSEKbNotLic_LT", objName, 0,
          "SMSMSE is not licensed",
          "http://support.example/business/support/index?page=content&id=TECH90515"));

        return KbList;

      }
    }
    #endregion

    #region Run

    public override SdCmdTbl.Status Run() {

      string colFile = "License";
      string colLic = "License information";

      List<TestColHeader> headerList = new List<TestColHeader>();

      headerList.Add(new TestColHeader("Feature",0));
      headerList.Add(new TestColHeader("Status",0));
      headerList.Add(new TestColHeader("Expiration",0));
      headerList.Add(new TestColHeader("Days Left",0));

      // The first two arguments name the test and its caption. The four headers fix the column
      // order that each row's string array in CheckLicense must follow.
      RptTestMultipleCol licTest = new RptTestMultipleCol(colFile,colLic,headerList);

      // An exception from either lookup skips AddTest, so no license test is reported and any rows
      // already appended stay only in the local licTest.
      try {

        CheckLicense(licTest,"SAVFMSE Virus Definitions");
        CheckLicense(licTest,"Brightmail AntiSpam Content");

        AddTest(licTest);

      } catch (Exception) {
      }

      return SdCmdTbl.Status.ScanCmd;

    }


    #endregion


    #region Non public methods



    private void CheckLicense(RptTestMultipleCol licTest,string licName) {

      License lic = License.LoopkupLicense(Db,"SMSMSE",licName);

      // Matching is by status prefix. A status starting with "Licensed" passes, one starting with
      // "Expired" is an error shown with its dates, and any other status is an error shown as "Not
      // Licensed" with blank expiry and day columns.
      if (lic.Status.StartsWith("Licensed")) {

        // Each call overwrites _Title, so the final title follows whichever license was checked
        // last.
        _Title = "SMSMSELicValid_LT";

        licTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Pass,
          new string[] { licName,"Licensed",lic.Expiry.ToString(),lic.DaysLeft.ToString() }));

      } else if (lic.Status.StartsWith("Expired")) {

        _Title = "SMSMSELicNotValid_LT";
        licTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error,
          new string[] { licName,"Expired",lic.Expiry.ToString(),lic.DaysLeft.ToString() }));

      } else {

        _Title = "SMSMSELicNotValid_LT";
        licTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error,
          new string[] { licName,"Not Licensed","","" }));

      }


    }

    #endregion


    /// <summary>
    /// Keeps the unknown-status key until a CheckLicense call assigns one.
    /// </summary>
    private string _Title = "SMSMSELicUnknown_LT";



  }
}
