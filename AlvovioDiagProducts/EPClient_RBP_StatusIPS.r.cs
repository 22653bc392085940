/*
 * Reporter that adds one IPS status row: Ok when the feature is installed and the EnableIds
 * setting is 1, Warning otherwise. Installation is judged from the EPClient version string, which
 * selects the MSI product name and the feature to look up. The enabled flag comes from the client
 * configuration XML. Both are evaluated before any row is written, and problems reading the
 * setting surface through RunStatus rather than through exceptions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;
using System.Xml.XPath;
using Alvovio.Diag.Framework.Win;


namespace Alvovio.Diag.Products
{
   /// <summary>
   /// This rule retrieves the status of IPS Engine.
   /// </summary>
   public class RBP_StatusIPS : Reporter
   {
      public override string ShortName
      {
         get { return "EPClient"; }
      }

      public override SdProdScanTbl.CategoryType Category
      {
         get { return SdProdScanTbl.CategoryType.Status; } //Forcing the Reporter to show up in the Status category
      }
      public override string Overview
      {
         get { return "EPClient_RBP_StatusIPS_Overview_LT"; } 
      }

      public override string Problem
      {
         get { return ""; }
      }

      /// <summary>
      /// A new list is built on each read, holding a single KB entry.
      /// </summary>
      public override List<RptKb> RptKbList
      {
         get
         {
            return new List<RptKb>() 
         { 
            NewKb( "EPClient_RBP_StatusIPS_KBTitle_LT", 0, "EPClient_RBP_StatusIPS_KBPurpose_LT", "TECH95347" ) //Retain kb
         };
         }
      }

      public RBP_StatusIPS()
      {
         RptTitleList.AddRange( new RptTitle[]
         { 
            new RptTitle(SdRptTbl.StatusType.Ok, "EPClient_RBP_StatusIPS_TitleOk_LT" ),
            new RptTitle(SdRptTbl.StatusType.Warning, "EPClient_RBP_StatusIPS_TitleWarning_LT" ),
            new RptTitle(SdRptTbl.StatusType.None, "EPClient_RBP_StatusIPS_Title_LT" ),
         } );
      }

      /// <summary>
      /// Always reports Done. Errors found while reading the IPS setting are carried separately in
      /// RunStatus, which IPSEnabled sets.
      /// </summary>
      public override SdCmdTbl.Status Run()
      {
         IPSStatus();
         return Tables.SdCmdTbl.Status.Done;
      }

      #region Method IPSStatus()
      private void IPSStatus()
      {
         // Fix for AI3-11029
         bool installed = IPSInstalled();
         // Both checks run before the try block, and each catches its own exceptions, so neither
         // call can stop the row from being added.
         bool enabled = IPSEnabled();
         try
         {
         if ( installed )
         {
            if ( enabled )
            {
               AddTest( new RptTestSingleCol( "IPSStatus", SdRptTbl.StatusType.Ok, "EPClient_RBP_StatusIPS_IPSStatus_Enabled_LT" ) );
            }
            else
            {
               AddTest( new RptTestSingleCol( "IPSStatus", SdRptTbl.StatusType.Warning, "EPClient_RBP_StatusIPS_IPSStatus_Disabled_LT" ) );
            }
         }
         else
         {
            // A missing install is reported with the same Disabled message and Warning status as
            // an engine that is installed but disabled.
            AddTest( new RptTestSingleCol( "IPSStatus", SdRptTbl.StatusType.Warning, "EPClient_RBP_StatusIPS_IPSStatus_Disabled_LT" ) );
         }
         }
         catch (Exception)
         {
         }
      }
      #endregion
      #region Method IPSInstalled()
        /// <summary>
        /// Returns true only when both the MSI product and its feature are found. Example: version
        /// 12.0.x looks up the Client product name with the firewall feature; 11.0.x uses the
        /// shorter name with firewall; any other version uses the shorter name with itpmain. A null
        /// version makes StartsWith throw, which is caught and leaves the result false.
        /// </summary>
        private bool IPSInstalled()
        {
            bool installed = false; ;
            try
            {
                string ver = SdProd.GetVersion(Db, SdProd.ProductShortName.EPClient.ToString());
                MsiProductInfo mpi;
                if (ver.StartsWith("12.0"))
                    mpi = MsiProductInfo.LookupProduct(Db, "Alvovio Endpoint Protection Client", false, true);
                else
                    mpi = MsiProductInfo.LookupProduct(Db, "Alvovio Endpoint Protection", false, true);

                if (mpi != null)
                {
                    MsiProductFeature mpf ;
                    if (ver.StartsWith("11.0") || ver.StartsWith("12.0"))
                        mpf = MsiProductFeature.LookupFeature(Db, mpi.m_guid, "firewall");
                    else
                        mpf =  MsiProductFeature.LookupFeature(Db, mpi.m_guid, "itpmain");
                    if (mpf != null)
                        installed = true;
                    else
                        installed = false;
                }
                else
                {
                    installed = false;
                }
            }
            catch (Exception)
            {
            }
            return installed;
        }
      #endregion

      #region Method IPSEnabled()
      /// <summary>
      /// Reads the EnableIds attribute from the SecuritySetting node of the client configuration. A
      /// value of 1 gives true and 0 gives false; an empty or any other value sets RunStatus to
      /// Error and returns false.
      /// </summary>
      private bool IPSEnabled()
      {
         bool IPSEnabled = false ;
         try
         {
            string baseXPath = "/TridentConfig/Profile/GlobalGroups/SecuritySettingZone/SecuritySetting";
            string element = "EnableIds";
            string enableIpsVal = new ClientConfigParser( this, baseXPath, element ).Attribute;
            
            // A null attribute passes this test and then throws on Equals. The catch turns that
            // into an Exception status with a false result.
            if (enableIpsVal != "")
            {
               if ( enableIpsVal.Equals( "0" ) )
               {
                  IPSEnabled = false ;
               }
               else if ( enableIpsVal.Equals( "1" ) )
               {
                  IPSEnabled = true ;
               }
               else
               {
                  RunStatus = Tables.SdCmdTbl.Status.Error;
               }

            }    
            else
            {
               RunStatus = Tables.SdCmdTbl.Status.Error;
            }

         }
         catch( Exception )
         {
            RunStatus = Tables.SdCmdTbl.Status.Exception;
         }
         return IPSEnabled;
      }
      #endregion
   }
}
