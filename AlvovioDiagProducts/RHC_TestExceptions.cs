/*
 * Configures the RptExceptions base with a category, name, short name, title prefix and one
 * knowledge-base entry, starting from the empty exception list. Title returns the Ok key only for
 * status Ok and the error key for every other status.
 */
using System;
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
   public class RHC_TestExceptions : RptExceptions
   {
      public RHC_TestExceptions()
      {
         SetCategory = SdProdScanTbl.CategoryType.RegularlyHelpOutClient;
         Name = "RHC_TestExceptions";
         SetShortName = "EPClient";
         LTPrefix = "EPClient_Report_TestExceptions";
         AddKb("EPClient_Report_TestExceptions_KBTitle_LT", 0, "TestExceptions", "TECHabcdef");
      }

      public override String Title
      {
         get
         {
            if (Status != SdRptTbl.StatusType.Ok)
            {
               return "EPClient_Report_TestExceptions_Title_Error_LT";
            }
            return "EPClient_Report_TestExceptions_Title_Ok_LT";
         }
      }
   }
}
