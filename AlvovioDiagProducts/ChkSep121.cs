/*
 * Reports whether a SEP121 product is installed and whether the LU setting read from the registry
 * is on, and flags version 12.1 or later combined with LU off. Run calls GetLuOn first to fill
 * _IsLuOn, then calls Check. Check reads that flag to choose the status of the LuOn test and the
 * report title.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products {
  public class ChkSep121 : Reporter {
    #region Public Properties
    public override string ShortName { get { return "SMSMSE"; } }

    public override SdProdScanTbl.CategoryType Category {
      get {
        return SdProdScanTbl.CategoryType.Configuration;
      }
    }

    public override string Overview { get { return "Sep121LUOnOverview_LT"; } }


    public override string Problem { get { return string.Empty; } }

    public override string Title { get { return _Title; } }

    public override List<RptKb> RptKbList {

      get {

        ObjectName objName = new ObjectName(this,this.ShortName);

        List<RptKb> KbList = new List<RptKb>();


        KbList.Add(new RptKb("KbEnableLUInSMSMSE_LT",objName,0,
          "How to enable LU in SMSMSE",
          "http://support.example/business/support/index?page=content&id=TECH131756"));

        KbList.Add(new RptKb("KbSMSMSEAndSep121_LT",objName,1,
          "Technote for SMSMSE and sep 12.1 installed together",
          "http://support.example/business/support/index?page=content&id=TECH161644"));

        return KbList;

      }
    }
    #endregion

    #region Run

    public override SdCmdTbl.Status Run() {

      GetLuOn();
      Check();

      return SdCmdTbl.Status.ScanCmd;

    }


    #endregion


    #region Non public methods
    /// <summary>
    /// Only a registry DWORD equal to exactly 1 turns LU on. A missing script item, a failed lookup
    /// or any other value leaves _IsLuOn false.
    /// </summary>
    private void GetLuOn() {

      try {
        ScriptItem item;
        if (ScriptItemList.TryGetValue("LuOn",out item)) {
          uint value = StRegValue.Lookup(Db,(item as ScRegValue).Uid).DwordValue;
          if (value == 1) {
            _IsLuOn = true;
          }
        }
      } catch (Exception) {
      }
    }

    private void Check() {

      // Info acts as a not-yet-decided marker here. Error is set only for an installed product at
      // version 12.1 or later with LU off.
      SdRptTbl.StatusType conflictStatus = SdRptTbl.StatusType.Info;
      SdRptTbl.StatusType infoStatus = SdRptTbl.StatusType.Debug;

      string productName = SdProd.GetName(Db,SdProd.ProductShortName.SEP121.ToString());
      string productVersion = SdProd.GetVersion(Db,SdProd.ProductShortName.SEP121.ToString());

      string productText = productName + " is not installed";

      // An empty version means the product is treated as absent, so no version comparison happens
      // and productText keeps the not-installed wording.
      if (!string.IsNullOrEmpty(productVersion)) {

        SdVersion version = new SdVersion(SdVersion.Type.AnnoucementId,productVersion);

        productText = productName + " v" + version.GetDotted(2) + " is installed";

        if (SdVersion.IsResultGreaterThanOrEqual(version.CompareTo("12.1"))) {


          if (!_IsLuOn) {
            conflictStatus = SdRptTbl.StatusType.Error;
          }
        }
      }


      AddTest(new RptTestSingleCol("SepVersion",infoStatus,productText));


      _Title = _IsLuOn ? "SMSMSESep121AndLUOnValid_LT" : "SMSMSESep121AndLUOnNotValid_LT";

      // Resolves the undecided case by the LU flag alone. For example, with the product not
      // installed, LU off gives Warning and LU on gives Pass, while version 12.1 with LU off was
      // already set to Error.
      if (conflictStatus == SdRptTbl.StatusType.Info) {

        conflictStatus = _IsLuOn ? SdRptTbl.StatusType.Pass : SdRptTbl.StatusType.Warning;
      }

      AddTest(new RptTestSingleCol("LuOn",conflictStatus,_Title));

    }





    #endregion

    private string _SepVersion = string.Empty;
    private string _Title = "SMSMSESep121AndLUOnUnknown_LT";

    /// <summary>
    /// Set only by GetLuOn, so GetLuOn must run before Check.
    /// </summary>
    private bool _IsLuOn = false;
  }
}
