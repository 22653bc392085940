/*
 * Compares the configured SMSMSE scanning threads and scan processes with values derived from the
 * machine's CPU counts, and reports each one as a test. Run calls ChkCpuVaspi, which logs the
 * counts and recommendations as debug tests and reads the two configured values through GetItem.
 * It marks each mismatch as a Warning and collects the suggested settings into _Problem, which
 * also decides the overall status.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products {
  public class RptBestForScanning : Reporter {

    #region Public Properties
    public override string ShortName { get { return "SMSMSE"; } }

    public override SdProdScanTbl.CategoryType Category {
      get {
        return SdProdScanTbl.CategoryType.Recommendation;
      }
    }

    public override string Overview { get { return "To tune scanning speed and performance, set the number of VSAPI scanning threads and scan processes per the KB below."; } }


    public override string Problem { get { return _Problem; } }

    public override string Title { get { return _Title; } }

    public override List<RptKb> RptKbList {

      get {

        ObjectName objName = new ObjectName(this,this.ShortName);

        List<RptKb> KbList = new List<RptKb>();

        KbList.Add(new RptKb("SMSMSEKbCalcScans_LT",objName,0,
          "Best practice: How to calculate number of scan processes","http://support.example/business/support/index?page=content&id=TECH84394"));

        return KbList;

      }
    }
    #endregion

    #region Run

    public override SdCmdTbl.Status Run() {

      ChkCpuVaspi();

      return SdCmdTbl.Status.ScanCmd;

    }


    #endregion


    #region Non public methods

    private void ChkCpuVaspi() {
      int numOfPhyCores = CpuInfo.CountCores(Db);
      int numOfLogCores = CpuInfo.CountThreads(Db);

      // The logical-thread line is added only when the logical count differs from the physical
      // core count, as with hyper-threading.
      if (numOfPhyCores != numOfLogCores) {
        AddTest(new RptTestSingleCol("cpuHyper",SdRptTbl.StatusType.Debug,numOfLogCores.ToString() + " logical CPU threads"));
      }
      AddTest(new RptTestSingleCol("cpuCores",SdRptTbl.StatusType.Debug,numOfPhyCores.ToString() + " physical CPU cores"));

      // Threads follow logical CPUs and processes follow physical cores, each doubled plus one.
      // For example, 4 cores with 8 threads gives 17 VSAPI threads and 9 processes.
      int vsapiRecommend = numOfLogCores * 2 + 1;
      AddTest(new RptTestSingleCol("vsapiRecommend",SdRptTbl.StatusType.Debug,"Recommended VSAPI threads: " + vsapiRecommend.ToString()));
      int processRecommend = numOfPhyCores * 2 + 1;
      AddTest(new RptTestSingleCol("processRecommend",SdRptTbl.StatusType.Debug,"Recommended scan processes: " + processRecommend.ToString()));

      int brain11Itm = GetItem("NumScanThreads");
      SdRptTbl.StatusType status = (vsapiRecommend != brain11Itm) ? SdRptTbl.StatusType.Warning : SdRptTbl.StatusType.Pass;
      AddTest(new RptTestSingleCol("smsmseThreads",status,"VSAPI scanning threads: " + brain11Itm.ToString()));

      int engineItm = GetItem("NumScanProccess");
      status = (processRecommend != engineItm) ? SdRptTbl.StatusType.Warning : SdRptTbl.StatusType.Pass;
      AddTest(new RptTestSingleCol("smsmseProcess",status,"Scanning processes: " + engineItm.ToString()));

      StringBuilder builder = new StringBuilder();

      // Each mismatch adds one sentence, separated by spaces. With 17 threads configured and 4
      // processes against a recommendation of 9, _Problem becomes "Set scan processes to 9."
      if (vsapiRecommend != brain11Itm) {
        SdStringBuilder.AppendDelimited(builder,"Set VSAPI scanning threads to " + vsapiRecommend.ToString() + "."," ");
      }
      if (processRecommend != engineItm) {
        SdStringBuilder.AppendDelimited(builder,"Set scan processes to " + processRecommend.ToString() + "."," ");
      }

      _Problem = builder.ToString();

      // A non-empty problem text is the only thing that makes the overall status a Warning.
      if (builder.Length > 0) {
        Status = SdRptTbl.StatusType.Warning;
      } else {
        Status = SdRptTbl.StatusType.Pass;
      }


    }

    /// <summary>
    /// Returns 0 when the named script item is absent, the lookup throws, or the registry value is
    /// not present, so such a setting is compared as zero.
    /// </summary>
    private int GetItem(string name) {
      ScriptItem item = null;

      try {

        ScriptItemList.TryGetValue(name,out item);

        StRegValue itm = StRegValue.Lookup(Db,(item as ScRegValue).Uid);
        if (StRegValue.IsPresent(itm)) {
          return itm.IntValue;
        }

      } catch (Exception) {
      }

      return 0;
    }



    #endregion

    private string _Problem = string.Empty;
    private string _Title = "Recommended VSAPI threads and processes";

  }
}
