/*
 * Reports how an endpoint client communicates with its managers. Run records whether the client is
 * managed and whether a manager list is present, and for managed clients only it adds tables on
 * DNS resolution of manager addresses, client-to-manager communication tests, SSL-enabled managers
 * and the GlobalUserOffline registry setting. Each check adds its own report test through AddTest.
 * DNSTest fills the shared AddrToHostname map, and SecarsTest reads it to show a server name
 * beside each IP, so DNSTest has to run before SecarsTest. An exception anywhere in Run is shown
 * in a message box and then rethrown, wrapped.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
   public class RHC_ClientManagerComm : Reporter
   {

      //----------------------------------------------------------------------
      #region Part 1
      public override string ShortName
      {
         get { return "EPClient"; }
      }

      public override SdProdScanTbl.CategoryType Category
      {
         get { return SdProdScanTbl.CategoryType.RegularlyHelpOutClient; }
      }

      public override string Overview
      {
         get { return "EPClient_RHC_ClientManagerComm_Overview_LT"; }
      }

      public override string Problem
      {
         get { return String.Empty; }
      }

      public override List<RptKb> RptKbList
      {
         get
         {
            List<RptKb> result = new List<RptKb>();
            result.Add(NewKb("EPClient_RHC_ClientManagerComm_KBTitle_LT", 0,
               "EPClient_RHC_ClientManagerComm_KBPurpose_LT", "TECH105894"));
            return result;
         }
      }

      #endregion
      // ---------------------------------------------------------------------
      #region Part 2
      public RHC_ClientManagerComm()
      {
         // Registers one title key for each of the Ok, Warning and Error statuses, plus a key for
         // StatusType.All.
         RptTitleList.AddRange(new[]
            {
                new RptTitle(SdRptTbl.StatusType.Ok,
                "EPClient_RHC_ClientManagerComm_TitleOk_LT"),

                new RptTitle(SdRptTbl.StatusType.Warning,
                "EPClient_RHC_ClientManagerComm_TitleWarning_LT"),

                new RptTitle(SdRptTbl.StatusType.Error,
                "EPClient_RHC_ClientManagerComm_TitleError_LT"),

                new RptTitle(SdRptTbl.StatusType.All,
                "EPClient_RHC_ClientManagerComm_Title_LT")
            });
      }
      #endregion
      // ---------------------------------------------------------------------
      #region Part 3
      public Dictionary<String, String> AddrToHostname =
         new Dictionary<String, String>();

      /// <summary>
      /// The managed flag is computed once and passed on to ManagerListTest. GetManagerList is
      /// constructed whenever a manager list exists, even on a self-managed client, while the four
      /// table checks run only when the client is managed.
      /// </summary>
      public override SdCmdTbl.Status Run()
      {
         try
         {
            bool isManaged = IsManaged();
            bool isManagerList = ManagerListTest(isManaged);
            if (isManagerList)
            {
               new GetManagerList(this);
            }
            if (isManaged)
            {
               DNSTest();
               SecarsTest();
               SSLConfigured();
               GlobalUserOffline();
            }
         }
         catch (Exception e)
         {
            System.Windows.Forms.MessageBox.Show(
               "Exception in RHC_ClientManagerComm:\n" + e.Message + "\n" + e.StackTrace);
            // The original exception is kept as the inner exception, so callers still see the real
            // cause after the message box closes.
            throw new Exception("Exception in RHC_ClientManagerComm", e);
         }
         return SdCmdTbl.Status.Success;
      }

      //----------------------------------------------------------------------

      private bool IsManaged()
      {
         ManagementMode mmode = new ManagementMode(this);
         if (mmode.IsManaged)
         {
            AddTest(new RptTestSingleCol("ManagementMode", SdRptTbl.StatusType.Information,
               "EPClient_RHC_ClientManagerComm_ManagementMode_Managed_LT"));
         }
         else
         {
            AddTest(new RptTestSingleCol("ManagementMode", SdRptTbl.StatusType.Information,
               "EPClient_RHC_ClientManagerComm_ManagementMode_SelfManaged_LT"));
         }
         return mmode.IsManaged;
      }

      private bool ManagerListTest(bool isManaged)
      {
         ManagerList mlist = new ManagerList(this);
         // The four branches cover every combination of list presence and management mode, so
         // exactly one ManagerList row is added. A list that disagrees with the mode (managed
         // without a list, or self-managed with one) is a Warning, and a list that agrees with the
         // mode is Ok.
         if (!mlist.IsManagerList && isManaged != false)
         {
            AddTest(new RptTestSingleCol("ManagerList", SdRptTbl.StatusType.Warning,
               "EPClient_RHC_ClientManagerComm_ManagerList_NotPresent_LT"));
         }
         else if (mlist.IsManagerList && isManaged != true)
         {
            AddTest(new RptTestSingleCol("ManagerList", SdRptTbl.StatusType.Warning,
               "EPClient_RHC_ClientManagerComm_ManagerList_Present_LT"));
         }
         else if (mlist.IsManagerList && isManaged != false)
         {
            AddTest(new RptTestSingleCol("ManagerList", SdRptTbl.StatusType.Ok,
               "EPClient_RHC_ClientManagerComm_ManagerList_Present_LT"));
         }
         else if (!mlist.IsManagerList && isManaged != true)
         {
            AddTest(new RptTestSingleCol("ManagerList", SdRptTbl.StatusType.Ok,
               "EPClient_RHC_ClientManagerComm_ManagerList_NotPresent_LT"));
         }
         return mlist.IsManagerList;
      }

      private void DNSTest()
      {
         DNSIPAddress dnsResult = new DNSIPAddress(Db);
         RptTestMultipleCol test = new RptTestMultipleCol("DNSTest",
            "Hostname to IP DNS Resolution",
            new List<TestColHeader>
            {
               new TestColHeader("Hostname"),
               new TestColHeader("DNS IP Address"),
               new TestColHeader("DNS Error Message"),
               new TestColHeader("DNS (Winsock) Error Code")
            });

         EPClientManager dnsDup = null;
         foreach (EPClientManager dnstest in dnsResult.GetAllResults())
         {
            // only add rows whose Address and IP combination differs from the previous row
            if (dnsDup == null ||
                !StringComparer.InvariantCultureIgnoreCase.Equals(
                   dnstest.Address, dnsDup.Address) ||
                !StringComparer.InvariantCultureIgnoreCase.Equals(
                   dnstest.DNSIPAddress, dnsDup.DNSIPAddress))
            {
               dnsDup = dnstest;
               SdRptTbl.StatusType status = SdRptTbl.StatusType.Error;
               // A row is Ok only when there is no error code and an address was actually
               // returned; any non-zero error value, or an empty IP, gives Error.
               if ((dnstest.DNSErrorValue == 0) && (dnstest.DNSIPAddress != String.Empty))
               {
                  status = SdRptTbl.StatusType.Ok;
               }
               test.AddTestRow(new TestRow(status,
                  dnstest.Address, dnstest.DNSIPAddress,
                  dnstest.DNSErrorMessage, dnstest.DNSErrorValue));

               // build up a reverse map of ip addresses to hostnames, for future use
               string lowIP = dnstest.ResolvedIP.ToLowerInvariant();
               // Only entries configured as hostnames feed the reverse map. Keys are lowercased
               // and the first hostname seen for an IP is kept, so later hostnames resolving to
               // the same IP are ignored.
               if (dnstest.AddressType == EPClientManagerTbl.AddressType.Hostname &&
                  !AddrToHostname.ContainsKey(lowIP))
               {
                  AddrToHostname.Add(lowIP, dnstest.Address);
               }
            }
         }
         AddTest(test);
      }

      private String GetStoredHostnameForAddress(String addr)
      {
         String hostname;
         // Returns the argument unchanged when DNSTest stored no hostname for it. That happens for
         // managers configured by IP and for every address if DNSTest has not run yet.
         if (AddrToHostname.TryGetValue(addr, out hostname))
         {
            return hostname;
         }
         return addr; // default to ip addr if no stored hostname found
      }

      private void SecarsTest()
      {
         // Each stored communication test becomes one row, which is Ok only for a Success result
         // and Error for any other result.
         SecarsTest st = new SecarsTest(Db, EPClientManagerTbl.Derivation.Stored);
         RptTestMultipleCol test = new RptTestMultipleCol("SecarsTest",
            "Client to Manager Communications",
            new List<TestColHeader>
            {
               new TestColHeader("Server"),
               new TestColHeader("IP Address"),
               new TestColHeader("Port"),
               new TestColHeader("Response")
            });
         foreach (EPClientSecarsTest sr in st.Tests)
         {
            SdRptTbl.StatusType status = SdRptTbl.StatusType.Error;
            if (sr.Result == EPClientSecarsTestTbl.ResultType.Success)
            {
               status = SdRptTbl.StatusType.Ok;
            }
            test.AddTestRow(new TestRow(status,
               GetStoredHostnameForAddress(sr.Address), sr.Address,
               sr.Port, sr.Response));
         }
         AddTest(test);
      }

      private void SSLConfigured()
      {
         List<EPClientManager> managers = EPClientManager.LookupAll(Db);
         RptTestMultipleCol test = new RptTestMultipleCol("SSLConfigured",
            "Managers configured for SSL",
            new List<TestColHeader>
            {
               new TestColHeader("Address"),
               new TestColHeader("Port"),
            });
         foreach (EPClientManager manager in managers)
         {
            SdRptTbl.StatusType status = SdRptTbl.StatusType.Information;
            // Only managers whose protocol includes HTTPS get a row, all with Information status.
            // The table is still added when no manager qualifies.
            if (manager.Protocol == EPClientManagerTbl.Protocol.HTTPSOnly ||
                manager.Protocol == EPClientManagerTbl.Protocol.HTTPAndHTTPS)
            {
               test.AddTestRow(new TestRow(status,
                  manager.Address, manager.HttpsPort));
            }
         }
         AddTest(test);
      }

      //Tech131222 - Block Liveupdate and client management if GlobalUserOffline
      private void GlobalUserOffline()
      {
         try
         {
            StRegValue regValue = StRegValue.LookupByPath(Db,
               @"HKEY_USERS\.DEFAULT\Software" +
               @"\Microsoft\Windows\CurrentVersion\Internet Settings",
               "GlobalUserOffline");
            // A missing value (null Data) is reported as not found. A value of "0x1" is an Error,
            // and any other value adds no row.
            if (regValue.Data != null)
            {
               if (regValue.Value == "0x1")
               {
                  AddTest(new RptTestSingleCol("GlobalUserOffline", SdRptTbl.StatusType.Error,
                     "EPClient_RHC_ClientManagerComm_GlobalUserOffline_Enabled_LT"));
               }
            }
            else
            {
               AddTest(new RptTestSingleCol("GlobalUserOffline", SdRptTbl.StatusType.Information,
                  "EPClient_RHC_ClientManagerComm_GlobalUserOffline_NotFound_LT"));
            }
         }
         catch (Exception)
         {
         }
      }

      #endregion
   }
}
