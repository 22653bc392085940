/*
 * Run makes three checks in a fixed order. FirewallStatus adds an enabled or disabled row for the
 * current profile and sets _FirewallEnabled. FirewallProfile reports the profile type.
 * ServiceException checks the firewall's authorized applications against a list of services chosen
 * by product version and management mode. The third step reads _FirewallEnabled, set by the first,
 * to decide how severe a missing or misconfigured exception is, so the order matters. Failures
 * inside the guarded sections become Information or Unknown rows, or set RunStatus to Error,
 * instead of propagating.
 */
using System;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using System.Collections.Generic;
using Alvovio.Diag.Os;
using Alvovio.Diag.Framework.WinApi;
using WindowsFirewall = Alvovio.Diag.Framework.WinApi.WindowsFirewall;

/*
 * This code collects information from Windows Firewall on the current end point to
 * determine if Windows Firewall is enabled, profile used, and if there is an exception
 * for Alvovio Management Client and Alvovio Endpoint Protect, if managed per the policy. 
 */
namespace Alvovio.Diag.Products
{
    public class RHC_FirewallConfiguration : Reporter
    {
        /// <summary>
        /// A single fixed title key, returned by Title whatever the report status is.
        /// </summary>
        private String _Title = "EPClient_RHC_FirewallConfiguration_Title_LT";        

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
            get { return "EPClient_RHC_FirewallConfiguration_Overview_LT"; }
        }

        public override string Problem
        {
            get { return String.Empty; }
        }

        public override String Title
        {
            get { return _Title; }
        }

        public override List<RptKb> RptKbList
        {
            get
            {
                List<RptKb> result = new List<RptKb>();
                result.Add(NewKb("EPClient_RHC_FirewallConfiguration_KBTitle_LT", 0,
                  "EPClient_RHC_FirewallConfiguration_KBPurpose", "TECH102803"));
                return result;
            }
        }

       //First method call. Flow control.
        public override SdCmdTbl.Status Run()
        {
            //This method call will check to see if the firewall is enabled or not. 
            FirewallStatus();
            //Read the current firewall profile
            FirewallProfile();
            //Determine if the services are in the exception list
            ServiceException();
            return SdCmdTbl.Status.Success;
        }

        //Gets the firewall status of the current profile.
        private void FirewallStatus()
        {
            // Only the GetCurrentProfile call is inside the try below, so an exception from Lookup
            // itself leaves this method without adding a row.
            WindowsFirewall1 fw1 = WindowsFirewall1.Lookup(Db);

            string testName = "FirewallStatus";

            try
            {
                if (fw1.GetCurrentProfile().FirewallEnabled)
                {
                    AddTest(new RptTestSingleCol(testName, SdRptTbl.StatusType.Information,
                     "EPClient_RHC_FirewallConfiguration_FirewallStatus_Enabled_LT"));
                    // This is the only place that sets _FirewallEnabled. If the profile read fails
                    // or the firewall is off, it keeps its default of false.
                    _FirewallEnabled = true;
                }
                else
                {
                    AddTest(new RptTestSingleCol(testName, SdRptTbl.StatusType.Information,
                     "EPClient_RHC_FirewallConfiguration_FirewallStatus_Disabled_LT"));
                    return;
                }
                return;
            }
            catch (Exception)
            {
                 // An exception while reading the profile is reported exactly like a disabled
                 // firewall, and _FirewallEnabled stays false.
                 AddTest(new RptTestSingleCol(testName, SdRptTbl.StatusType.Information,
                     "EPClient_RHC_FirewallConfiguration_FirewallStatus_Disabled_LT"));
                 return;
            }
        }

        private void FirewallProfile()
        {
            // The Unknown key stays in place whenever the profile type is not Domain, Standard or
            // Current.
            String result = "EPClient_RHC_FirewallConfiguration_FirewallProfile_Unknown_LT";            
            WindowsFirewall1 fw1 = WindowsFirewall1.Lookup(Db);
            //GetCurrentProfile might throw exception if method GetCurrentProfileType() does. 
            try
            {
                switch (fw1.GetCurrentProfile().Type)
                {
                    case WindowsFirewall.NetFwProfileType.Domain:
                        result = "EPClient_RHC_FirewallConfiguration_FirewallProfile_Domain_LT";
                        break;
                    case WindowsFirewall.NetFwProfileType.Standard:
                        result = "EPClient_RHC_FirewallConfiguration_FirewallProfile_Standard_LT";
                        break;
                    case WindowsFirewall.NetFwProfileType.Current:
                        result = "EPClient_RHC_FirewallConfiguration_FirewallProfile_Current_LT";
                        break;
                }
                AddTest(new RptTestSingleCol("FirewallProfile", SdRptTbl.StatusType.Information,
                     result));
            }
            catch (Exception)
            {
                // On failure no FirewallProfile row is added; only RunStatus is set to Error.
                RunStatus = SdCmdTbl.Status.Error;
            }
        }

        /// <summary>
        /// Read by ServiceException: true gives OS-dependent Warning or Error severity, and false
        /// lowers every failure to Information.
        /// </summary>
        private bool _FirewallEnabled;

        //Helper Struct to keep top level list
        public struct Service
        {
            /// <summary>
            /// Compared with the authorized application's Name using an exact, case-sensitive
            /// match.
            /// </summary>
            public String name;
            /// <summary>
            /// Checked as a case-insensitive suffix of the application's image file name, so it can
            /// be a bare file name.
            /// </summary>
            public String path;
            public Service(String n, String p)
            {
                name = n;
                path = p;
            }
        };

        //Methods does a top level check to see if the applications is managed or not. 
        //We will be building a list with services that we want to evaluate. 
        //For this first pass, we will be focusing on SEP on V11, SMC, if the client is being managed. 
        //Building of the list is on purpose to withstand requirement modifications.
        void ServiceException()
        {
            // type and testText are reused for every row. strErrors holds at most one message,
            // which is logged once at the end of the method.
            SdRptTbl.StatusType type = SdRptTbl.StatusType.Ok;
            String testText = String.Empty;
            String strErrors = String.Empty;
            String lastSection = String.Empty;

            ManagementMode mMode = new ManagementMode(this);

            WindowsFirewall1 fw1 = null;
            try
            {
                fw1 = WindowsFirewall1.Lookup(Db);
            }
            catch (Exception)
            {
                // Without a firewall object no service rows can be built, so a single Unknown row
                // is added and the method returns.
                AddTest(new RptTestSingleCol("WindowsFirewall1NotFound", SdRptTbl.StatusType.Unknown,
                 "EPClient_RHC_FirewallConfiguration_FirewallStatus_NotCollected_LT"));
                return;
            }
            List<Fw1AuthorizedApp> authorizedApps = new List<Fw1AuthorizedApp>();
            try
            {
                // If this throws, authorizedApps stays empty, so every service in the check list
                // later gets an ExceptionNotFound row.
                authorizedApps = fw1.GetCurrentProfile().GetAuthorizedApplications();
            }
            catch (Exception ex)
            {
                string exceptionMessage =
                    ex.Message + "\n" +
                    ex.Source + "\n" +
                    ex.StackTrace;
                strErrors = "Error: ServiceException handled an exception for GetAuthorizedApplication(): " + exceptionMessage;
                RunStatus = SdCmdTbl.Status.Error;
            }

            List<Service> servicesToCheck = new List<Service>();

            //Check if the client is being managed. If managed, set up a list of services we want to check. 
            //Setting up the list on purpose to withstand requirement changes in the future. 
            SdProd currentProd = SdProd.Lookup(Db, "EPClient");
            // A product version starting with "11.0", such as "11.0.6000", adds the ccapp.exe
            // check, while "12.1" does not. If neither condition holds, the list is empty and no
            // ServiceException rows are added.
            if (currentProd.Version.StartsWith("11.0"))
            {
                servicesToCheck.Add(new Service("Alvovio Email", "ccapp.exe"));
            }

            if (mMode.IsManaged)
            {
                servicesToCheck.Add(new Service("SMC Service", "smc.exe"));
            }

            // The failure severity is chosen as follows. With the firewall enabled, an OS major
            // version of 5 gives Error and 6 or above gives Warning; a major version below 5 keeps
            // the Warning default. With the firewall disabled it is Information, and the OS is not
            // looked up at all.
            SdRptTbl.StatusType strFailureValue = SdRptTbl.StatusType.Warning;
            SdSystem currentOs;

            if (_FirewallEnabled)
            {
                currentOs = SdSystem.Lookup(Db, App.Current.ExecutionDir);
                if (currentOs.Version.Major == 5) {
                    strFailureValue = SdRptTbl.StatusType.Error;
                }
                else if (currentOs.Version.Major >= 6) {
                    strFailureValue = SdRptTbl.StatusType.Warning;
                }
            }
            else
            {
                strFailureValue = SdRptTbl.StatusType.Information;
            }
            bool isAppPresent;

            try
            {
                // lastSection is a breadcrumb that the catch writes into the error log, to show
                // how far the loops got.
                lastSection = "do loop: servicesToCheck";
                foreach (Service service in servicesToCheck)
                {
                    isAppPresent = false;
                    lastSection = "do loop: authorizedApps";
                    foreach (Fw1AuthorizedApp authApp in authorizedApps)
                    {
                        // Every authorized application with a matching name produces three rows,
                        // for enabled, path and scope. Two entries with the same name therefore
                        // give six rows.
                        if ( service.name.Equals( authApp.Name ) )
                        {
                            isAppPresent = true;
                            lastSection = "Fw1AuthorizedApp: Check by serviceName";
                            if (!authApp.Enabled)
                            {
                                testText = "EPClient_RHC_FirewallConfiguration_ServiceException_Disabled_LT : "
                                           + service.name;
                                type = strFailureValue;
                            }
                            else
                            {
                                testText = "EPClient_RHC_FirewallConfiguration_ServiceException_Enabled_LT : "
                                           + service.name;
                                type = SdRptTbl.StatusType.Ok;
                            }
                   
                                AddTest(new RptTestSingleCol("ServiceException", type, testText));
                                
                            lastSection = "Fw1AuthorizedApp: Check by service path";
                            // For example, an image path ending in "\SMC.EXE" matches "smc.exe"
                            // because the comparison ignores case. A different file name is a
                            // Mismatch at the failure severity.
                            if (
                                !authApp.ProcessImageFileName.EndsWith(service.path, StringComparison.OrdinalIgnoreCase)
                                )
                            {
                                testText = "EPClient_RHC_FirewallConfiguration_ServiceException_Mismatch_LT : " + authApp.ProcessImageFileName +
                                           " != " + service.path;
                                type = strFailureValue;
                            }
                            else
                            {
                                testText = "EPClient_RHC_FirewallConfiguration_ServiceException_Match_LT : " + authApp.ProcessImageFileName + " = " +
                                           service.path;
                                type = SdRptTbl.StatusType.Ok;
                            }
                                AddTest(new RptTestSingleCol("ServiceException", type, testText));

                            lastSection = "Fw1AuthorizedApp: Check by service scope";
                            switch ( authApp.Scope )
                            {
                                case WindowsFirewall.NetFwScope.All:
                                    testText = "EPClient_RHC_FirewallConfiguration_ServiceException_CorrectScope_LT";
                                    type = SdRptTbl.StatusType.Ok;
                                    break;
                                case WindowsFirewall.NetFwScope.Local_Subnet:
                                case WindowsFirewall.NetFwScope.Custom:
                                    testText = "EPClient_RHC_FirewallConfiguration_ServiceException_IncorrectScope_LT";
                                    type = strFailureValue;
                                    break;
                            }
                            AddTest( new RptTestSingleCol( "ServiceException", type, testText ) );
                        }
                        lastSection = "do loop: authorizedApps1";
                    }

                    // Service not found in the exception list.
                    lastSection = "do loop: Exception not present";
                    // One ExceptionNotFound row is added per service that matched no authorized
                    // application name.
                    if ( !isAppPresent )
                    {
                        testText = "EPClient_RHC_FirewallConfiguration_ServiceException_ExceptionNotFound_LT";
                        type = strFailureValue;
                        AddTest(new RptTestSingleCol("ServiceException", type, testText));
                    }
                    lastSection = "do loop: authorizedApps1";
                }

            }
            catch (Exception ex)
            {
                // An exception stops the remaining services from being checked. The log then
                // carries the breadcrumb and the last testText that was built.
                string exceptionMessage =
                    ex.Message + "\n" +
                    ex.Source + "\n" +
                    ex.StackTrace;
                strErrors = "Error: ServiceException handled an exception: " + exceptionMessage + Environment.NewLine +
                "lastSection: " + lastSection + Environment.NewLine +
                "testText: " + testText;
                RunStatus = SdCmdTbl.Status.Error;

            }
            //Log errors if any
            if (strErrors != String.Empty)
            {
                // strErrors is assigned rather than appended, so if both guarded sections failed,
                // only the loop's message is logged.
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "ServiceException: " + strErrors));
            }
        }
    }
}
