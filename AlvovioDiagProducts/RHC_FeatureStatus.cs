/*
 * Reports whether any endpoint client feature is installed. Run loads the feature list inside a
 * database transaction and adds a single FeatureStatus test: Ok if at least one feature is in the
 * Installed state, and Error if none are or if the lookup throws. Title then turns the resulting
 * Status into the matching title string.
 */
using System;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using System.Collections.Generic;


namespace Alvovio.Diag.Products
{
   public class RHC_FeatureStatus : Reporter
   {
      #region Part 1

      public override string ShortName
      {
         get { return "EPClient"; }
      }

      public override SdProdScanTbl.CategoryType Category
      {
         get { return SdProdScanTbl.CategoryType.RegularlyHelpOutClient; }
      }

      public override String Overview
      {
         get { return ""; }
      }

      public override String Problem
      {
         get { return String.Empty; }
      }

      public override string Title
      {
         get
         {
            // Error and Ok share the same title key, and the Error form adds a trailing "not "
            // segment. Any other status falls back to base.Title.
            switch (Status)
            {
               case SdRptTbl.StatusType.Error:
                  return "| EPClient_RHC_FeatureStatus_Title_LT| not ";
               case SdRptTbl.StatusType.Ok:
                  return "| EPClient_RHC_FeatureStatus_Title_LT| ";
               default:
                  return base.Title;
            }
         }
      }

      public override List<RptKb> RptKbList
      {
         get
         {
            List<RptKb> result = new List<RptKb>();
            result.Add(NewKb("EPClient_RHC_FeatureStatus_KBTitle_LT", 0,
               "", "TECH164677"));
            return result;
         }
      }
      #endregion

      #region Part2
      public override SdCmdTbl.Status Run()
      {
         // The transaction opens before the try, and the catch swallows every exception, so
         // TransactionEnd is reached on both the success and the failure path.
         Sql.TransactionBegin(Db);
         try
         {
            EPClientFeatures epclientFeatures = EPClientFeatures.
               Lookup(Db, App.Current.ExecutionDir);
            // FindAll returns a new list, so an empty feature list or one with no Installed
            // entries both lead to the Error branch.
            List<Feature> featuresInstalled = epclientFeatures.FeatureList.FindAll(
               delegate(Feature p)
               {
                  return p.IState == Feature.InstallState.Installed;
               });
            if (featuresInstalled.Count > 0)
            {
               AddTest(new RptTestSingleCol("FeatureStatus",
                  SdRptTbl.StatusType.Ok,
                  "EPClient_RHC_FeatureStatus_Test2_LT"));
            }
            else
            {
               AddTest(new RptTestSingleCol("FeatureStatus",
                  SdRptTbl.StatusType.Error,
                  "EPClient_RHC_FeatureStatus_Test1_LT"));
            }
         }
         catch (Exception)
         {
            // A failed lookup is reported with the same Error text as "no installed features", so
            // the two cases look identical in the report.
            AddTest(new RptTestSingleCol("FeatureStatus",
               SdRptTbl.StatusType.Error,
               "EPClient_RHC_FeatureStatus_Test1_LT"));
         }
         Sql.TransactionEnd(Db);
         return SdCmdTbl.Status.Success;
      }
      #endregion
   }
}
