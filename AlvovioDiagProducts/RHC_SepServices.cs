/*
 * Reports on the services in SepServices.ForThisSystem through the RptServices base. The
 * constructor sets the category, name, short name, title prefix and one knowledge-base entry.
 * Title returns the error key for every status other than Ok.
 */
using System;
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
   public class RHC_SepServices : RptServices
   {
      public RHC_SepServices()
         : base(SepServices.ForThisSystem)
      {
         SetCategory = SdProdScanTbl.CategoryType.RegularlyHelpOutClient;
         Name = "RHC_SepServices";
         SetShortName = "EPClient";
         LTPrefix = "EPClient_Report_SepServices";
         AddKb("EPClient_Report_SepServices_KBTitle_LT", 0,
            "Are the Alvovio Endpoint Protection drivers loaded and services running?",
            "TECH92415");
      }

      public override String Title
      {
         get
         {
            if (Status != SdRptTbl.StatusType.Ok)
            {
               return "EPClient_Report_SepServices_Title_Error_LT";
            }
            return "EPClient_Report_SepServices_Title_Ok_LT";
         }
      }
   }
}
