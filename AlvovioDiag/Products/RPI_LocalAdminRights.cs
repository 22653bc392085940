/*
 * Reports whether the current user belongs to the local Administrators group, as a
 * Security-category check. The constructor registers a title for each report status. Run adds a
 * knowledge-base entry and then one test row whose status records the outcome. Run returns Ok even
 * when the membership lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.Security.Principal;

namespace Alvovio.Diag {
  namespace Products {
    public class RPI_LocalAdminRights : GenericReporter {

      public override SdProdScanTbl.CategoryType Category { get { return SdProdScanTbl.CategoryType.Security; } }
      public override string Overview { get { return "MsftOs_RPI_LocalAdminRights_Overview_LT"; } }
      public override string Problem { get { return string.Empty; } }
      protected override string ReportName { get { return "RPI_LocalAdminRights"; } }
      public RPI_LocalAdminRights()
        : base() {
        // Gives the title text for each report status, including one for All.
        RptTitleList.AddRange(new RptTitle[]
        {
          new RptTitle( SdRptTbl.StatusType.Hidden          ,"MsftOs_RPI_LocalAdminRights_TitleOk_LT")
          ,new RptTitle(SdRptTbl.StatusType.Warning          ,"MsftOs_RPI_LocalAdminRights_TitleWarning_LT")
          ,new RptTitle(SdRptTbl.StatusType.Error            ,"MsftOs_RPI_LocalAdminRights_TitleError_LT")
          ,new RptTitle(SdRptTbl.StatusType.All              ,"MsftOs_RPI_LocalAdminRights_Title_LT")
        });
      }

      public override SdCmdTbl.Status Run() {
        AddKb("MsftOs_RPI_LocalAdminRights_KBTitle_LT", 0, "MsftOs_RPI_LocalAdminRights_KBPurpose_LT", "MsftOs_RPI_LocalAdminRights_KBURL_LT");
        LocalAdminGroup();
        return SdCmdTbl.Status.Ok;
      }


      private void LocalAdminGroup()
      {
          bool IsLocalAdminRights;
          try
          {
             // S-1-5-32-544 is the well-known SID of the built-in Administrators group; membership
             // is looked up through Db.
             IsLocalAdminRights = CurrentUserGroups.IsSIDPresent(Db, "S-1-5-32-544");
             // Membership hides the row, and absence is reported as Error.
             if (IsLocalAdminRights == true) {
                AddTest(new RptTestSingleCol("LocalAdminGroup", SdRptTbl.StatusType.Hidden, "MsftOs_RPI_LocalAdminRights_LocalAdminGroup_True_LT"));
             }
             else {
                AddTest(new RptTestSingleCol("LocalAdminGroup", SdRptTbl.StatusType.Error, "MsftOs_RPI_LocalAdminRights_LocalAdminGroup_False_LT"));
             }
             return;
          }
          catch(Exception e)
          {
             // Any exception from the lookup produces a Warning row with the Unknown text instead
             // of propagating.
             AddTest(new RptTestSingleCol("LocalAdminGroup", SdRptTbl.StatusType.Warning, "MsftOs_RPI_LocalAdminRights_LocalAdminGroup_Unknown_LT"));
          }
      }
      
    }
  }
}
