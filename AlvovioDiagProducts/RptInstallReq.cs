/*
 * Runs a fixed series of install-prerequisite checks and records each result as a test on this
 * report. Run calls the checks in a set order and then calls UpdateStatus. Most checks also send a
 * ping on failure, carrying an error code and the value that was observed. Values come from Db
 * through DbVarClass and SdProd lookups, and registry values come through ScriptItemList entries.
 * The IsExchange2010 field is shared state: ChkExchange sets it and ChkPowerShell reads it, so
 * ChkExchange must run first. ChkIIS picks a component table or a single service test based on the
 * OS type.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Products
{
    public class RptInstallReq : Reporter
    {
        /// <summary>
        /// Only ChkExchange sets this, and only for the Exchange2010 type. Nothing shown resets it
        /// to false, and ChkPowerShell returns early unless it is true.
        /// </summary>
        private bool IsExchange2010;

        #region Report Info
        public override String ShortName { get { return "SMSMSE"; } }
        public override SdProdScanTbl.CategoryType Category { get { return SdProdScanTbl.CategoryType.Install; } }

        public override String Overview { get { return String.Empty; } }
        public override String Problem { get { return String.Empty; } }
        public override String Title
        {
            get
            {
                // Any status other than OK, not only Fail, selects the error title key.
                if (Status == SdRptTbl.StatusType.OK)
                    return "SMSMSEMinReq_LT";
                return "SMSMSEMinReqERR_LT";
            }
        }

        public override List<RptKb> RptKbList
        {
            get
            {
                // A new list is built on every read, with one entry whose object name is derived
                // from ShortName.
                ObjectName name = new ObjectName( this, ShortName );
                List<RptKb> rptKbs = new List<RptKb>();
                rptKbs.Add( new RptKb( "ServerRequirements_LT", name, 0, "Server system requirements", "http://kb.vendor.example/docs/HOWTO58904" ) );
                return rptKbs;
            }
        }
        #endregion

        /// <summary>
        /// Failed checks do not stop the run: each check records its own outcome, and Done is
        /// returned either way. Keep ChkExchange ahead of ChkPowerShell, because ChkPowerShell
        /// reads the flag that ChkExchange sets.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            // perform each check
            ChkOs();
            ChkMemory();
            ChkDotNetv2();
            ChkDirectX();
            ChkMDAC();
            ChkExchange();
            ChkIIS();
            ChkPowerShell();

            // Runs after every check has added its tests, so it can see all of them.
            UpdateStatus();

            return SdCmdTbl.Status.Done;
        }

        private void ChkOs()
        {
            SdRptTbl.StatusType status = SdRptTbl.StatusType.OK;
            SdSystem sys = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
            // Only an Unknown OS type fails; any recognized type passes.
            if (sys.OsType == SdOs.OsType.Unknown)
                status = SdRptTbl.StatusType.Fail;
            AddTest(new RptTestSingleCol("IsOsSupported", status, sys.Name));
            if (status == SdRptTbl.StatusType.Fail)
            {
              TestStatus.SendPing(status, "SMSMSE", "Os_Not_Supported", sys.Name);
            }
        }

        private void ChkMemory()
        {
            SdRptTbl.StatusType status = SdRptTbl.StatusType.Fail;
            Memory memory = DbVarClass<Memory>.Lookup(Db, App.Current.ExecutionDir);
            // A non-negative comparison result means TotalPhys is at or above the fixed threshold,
            // so an exact match also counts as OK.
            if (memory.CompareTo(memory.TotalPhys,1288490188ul) >= 0)
                status = SdRptTbl.StatusType.OK;
            AddTest(new RptTestSingleCol("IsEnoughMemory", status, "Memory is " + memory.TotalPhysStr));
            if (status == SdRptTbl.StatusType.Fail)
            {
              TestStatus.SendPing(status, "SMSMSE", "Not_Enough_Memory", memory.TotalPhysStr);
            }
        }

        private void ChkDotNetv2()
        {
            SdRptTbl.StatusType status = SdRptTbl.StatusType.Fail;
            Memory memory = DbVarClass<Memory>.Lookup(Db, App.Current.ExecutionDir);
            DotNet dotNet = DbVarClass<DotNet>.Lookup(Db, App.Current.ExecutionDir);
            if (dotNet.IsVersionInstalled(DotNet.Version.Version2))
                status = SdRptTbl.StatusType.OK;
            // If no versions are listed, the joined string is empty and the failure text leaves
            // out the "Installed versions are" clause.
            string versions = SdConvert.FromList(dotNet.VersionList, ", ");
            if (status == SdRptTbl.StatusType.Fail)
            {
                string info = ".Net v2.0 is not installed.";
                if (!string.IsNullOrEmpty(versions))
                    info += " Installed versions are: " + versions;

                // On failure the test row and ping are written here, and the method returns so the
                // success row below is skipped.
                AddTest(new RptTestSingleCol("IsDotNet2", status, info));
                TestStatus.SendPing(status, "SMSMSE", "Dot_Net_2_Not_Installed", versions);
                return;
            }
             AddTest(new RptTestSingleCol("IsDotNet2", status, ".Net Versions are: " + versions));
        }

        private void ChkDirectX()
        {
            SdRptTbl.StatusType status = SdRptTbl.StatusType.Fail;
            ScriptItem scriptItem;
            string dxVal = string.Empty;
            // If there is no DxVersion script item, status stays Fail and the ping carries an
            // empty value.
            if (ScriptItemList.TryGetValue("DxVersion", out scriptItem))
            {
                StRegValue result = StRegValue.Lookup(Db, ((ScRegValue)scriptItem).Uid);
                if (StRegValue.IsPresent( result ))
                {
                    dxVal = result.Value;
                    // Only the second dot-separated part is checked. For example, "4.09.00.0904"
                    // splits into 4, 09, 00, 0904, and "09" passes. A value with fewer than two
                    // parts, or a different second part such as "08", fails.
                    string[] versions = result.Value.Split( '.' );
                    if (versions.Length >= 2 && versions[1].Equals("09"))
                        status = SdRptTbl.StatusType.OK;
                }
                else
                {
                    dxVal = "Registry value not present.";
                }
            }


            string info = status == SdRptTbl.StatusType.OK ? "DirectX version 9 or higher is installed." : "DirectX version 9 or higher is not installed.";
            AddTest(new RptTestSingleCol("IsDirectX9Installed", status, info));
            if (status == SdRptTbl.StatusType.Fail)
            {
              TestStatus.SendPing(status, "SMSMSE", "DirectX_9_Not_Installed", dxVal);
            }
        }

        private void ChkMDAC()
        {
            SdRptTbl.StatusType status = SdRptTbl.StatusType.Fail;
            ScriptItem scriptItem;
            string mdacVal = string.Empty;
            if (ScriptItemList.TryGetValue("MDACVersion", out scriptItem))
            {
                StRegValue result = StRegValue.Lookup(Db, ((ScRegValue)scriptItem).Uid);
                // This raw value is kept only when the registry value is present; otherwise it is
                // replaced by the message below.
                mdacVal = result.Value;
                if (StRegValue.IsPresent( result ))
                {
                    SdVersion mdac = new SdVersion( SdVersion.Type.Generic, mdacVal );
                    // The check passes only when the comparison against "2.80" returns Equal or
                    // Greater.
                    SdVersion.Result compareResult = mdac.CompareTo( "2.80" );
                    if (compareResult == SdVersion.Result.Equal || compareResult == SdVersion.Result.Greater)
                        status = SdRptTbl.StatusType.OK;
                }
                else
                {
                    mdacVal = "Registry value not present.";
                }
            }


            // Here the ping is sent before the test row is added, the reverse of the other checks.
            // The early return skips the success row.
            if (status == SdRptTbl.StatusType.Fail)
            {
                TestStatus.SendPing(status, "SMSMSE", "MDAC_280_Not_Installed", mdacVal);
                AddTest(new RptTestSingleCol("IsMDAC2.80Installed", status, "MDAC 2.8 not installed"));
            return;
            }
            AddTest(new RptTestSingleCol("IsMDAC2.80Installed", status, "MDAC 2.8 installed"));
        }

        private void ChkExchange()
        {
            SdRptTbl.StatusType status = SdRptTbl.StatusType.Fail;
            string exchangeVal = string.Empty;
            string errorMsgCode = string.Empty;
            // The version is read before the install check, so the ping carries whatever
            // GetVersion returns even when the product is absent.
            string exchangeVersion = SdProd.GetVersion( Db, SdProd.ProductShortName.MsftExchange.ToString() );

            if (SdProd.IsInstalled(Db, SdProd.ProductShortName.MsftExchange.ToString()))
            {
                MsftExchange.ExchangeVersionType exchType = MsftExchange.GetExchangeType( Db );
                // Each of the three recognized types passes. Only the 2010 case also sets the flag
                // that ChkPowerShell depends on.
                switch (exchType)
                {
                    case MsftExchange.ExchangeVersionType.Exchange2010:
                        exchangeVal = "Microsoft Exchange 2010";
                        status = SdRptTbl.StatusType.OK;
                        IsExchange2010 = true;
                        break;
                    case MsftExchange.ExchangeVersionType.Exchange2007:
                        exchangeVal = "Microsoft Exchange 2007";
                        status = SdRptTbl.StatusType.OK;
                        break;
                    case MsftExchange.ExchangeVersionType.Exchange2003:
                        exchangeVal = "Microsoft Exchange 2003";
                        status = SdRptTbl.StatusType.OK;
                        break;
                    // An unrecognized type leaves status at Fail and supplies its own error code
                    // for the ping.
                    default:
                        exchangeVal = "Unknown Exchange version is";
                        errorMsgCode = "Unknown_Exchange_Version";
                        break;
                }
            }
            else
            {
                exchangeVal = "Microsoft Exchange is not installed";
                errorMsgCode = "Exchange_Not_Installed";
            }

            // The test row is added in every case; exchangeVal holds the text shown for either
            // outcome.
            AddTest(new RptTestSingleCol("IsExchangeInstalled", status, exchangeVal));
            
            if (status == SdRptTbl.StatusType.Fail)
            {
              // Each failing path sets errorMsgCode, so the ping always carries a code.
              TestStatus.SendPing(status, "SMSMSE", errorMsgCode, exchangeVersion);
            }

        }

        private void ChkIIS()
        {
            string iisVersion = string.Empty;
            string testName = "ChkIIS";

            // When the product is not installed, a Fail row is added and the method returns,
            // skipping every component check.
            if (SdProd.IsInstalled( Db, SdProd.ProductShortName.Iis.ToString() ))
            {
                iisVersion = SdProd.GetVersion( Db, SdProd.ProductShortName.Iis.ToString() );
                AddTest(new RptTestSingleCol(testName, SdRptTbl.StatusType.OK, String.Format("IIS v{0} installed",iisVersion)));
            }
            else
            {
                AddTest(new RptTestSingleCol(testName, SdRptTbl.StatusType.Fail, "IIS not installed"));
                return;
            }

            SdSystem os = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);

            // OsX gets no component check. WinServer2008 and WinServer2008R2 get the registry
            // component table, and every other type gets only the service-running test.
            if (os.OsType != SdOs.OsType.OsX)
            {
                if (os.OsType == SdOs.OsType.WinServer2008 || os.OsType == SdOs.OsType.WinServer2008R2)
                {
                    CheckIIS7Components();
                }
                else
                {
                    CheckIIS6Componenets();
                }
            }
        }

        private void ChkPowerShell()
        {
            // No test row is added here unless ChkExchange detected the 2010 type.
            if (!IsExchange2010)
            {
                return;
            }

            string powerShellVersion = string.Empty;
            string testName = "ChkPowershell";
            if (SdProd.IsInstalled( Db, SdProd.ProductShortName.MsftPowerShell.ToString() ))
            {
                powerShellVersion = SdProd.GetVersion( Db, SdProd.ProductShortName.MsftPowerShell.ToString() );
                AddTest( new RptTestSingleCol( testName, SdRptTbl.StatusType.OK, String.Format( "Microsoft PowerShell v{0} installed", powerShellVersion ) ) );
            }
            else
            {
                AddTest( new RptTestSingleCol( testName, SdRptTbl.StatusType.Fail, "Microsoft PowerShell not installed" ) );
            }
                        
        }


        private void CheckIIS7Components()
        {
            string testName = "IISComponents";
            string icTitle = "IIS Component Information";
            // Test for IIS configuration
            // Check BasicAuthentication
            // Check WindowsAuthentication
            // Check ManagementConsole
            // Check ManagementScriptingTools
            List<TestColHeader> iisHeader = new List<TestColHeader>();
            iisHeader.Add( new TestColHeader( "Component Name", TestColHeader.ColWidth.Default ) );
            iisHeader.Add( new TestColHeader( "Status", TestColHeader.ColWidth.Default ) );
            // All component rows go into this one multi-column test. It is added to the report
            // only after the last row, the service row, has been appended.
            RptTestMultipleCol IISComponentTest = new RptTestMultipleCol( testName, icTitle, iisHeader );
            TestComponent( IISComponentTest, "BasicAuthentication" );
            TestComponent( IISComponentTest, "WindowsAuthentication" );
            TestComponent( IISComponentTest, "ManagementConsole" );
            TestComponent( IISComponentTest, "ManagementScriptingTools" );


            // W3SVC is checked as a registry component, and its service state is then added as a
            // separate row.
            TestComponent( IISComponentTest, "W3SVC" );
            ServiceTbl.ServiceStatus serviceStatus = ServiceInfo.LookupServiceStatus( Db, "W3SVC" );
            String serviceState = String.Empty;
            SdRptTbl.StatusType runningStatus;
            // Any service status other than Running counts as Fail.
            if (serviceStatus == ServiceTbl.ServiceStatus.Running)
            {
                runningStatus = SdRptTbl.StatusType.OK;
                serviceState = "Running";
            }
            else
            {
                runningStatus = SdRptTbl.StatusType.Fail;
                serviceState = "Not Running";
            }
            IISComponentTest.Rows.Add( new TestRow( runningStatus, new string[] {"World Wide Web Publishing Service", serviceState} ) );
            AddTest( IISComponentTest );
        }

        private void CheckIIS6Componenets()
        {
            string testName = "IISComponents";
            ServiceTbl.ServiceStatus serviceStatus = ServiceInfo.LookupServiceStatus( Db, "W3SVC" );
            if (serviceStatus != ServiceTbl.ServiceStatus.Running)
            {
                AddTest( new RptTestSingleCol( testName, SdRptTbl.StatusType.Fail, "World Wide Web Publishing Service not running" ) );
            }
            else
            {
                AddTest( new RptTestSingleCol( testName, SdRptTbl.StatusType.OK, "World Wide Web Publishing Service running" ) );
            }
        }

        private void TestComponent(RptTestMultipleCol IISComponentTest, String keyname)
        {
            bool isInstalled = false;
            StRegValue matchDataVal;

            // If the lookup throws, or returns a false BoolValue, isInstalled stays false and the
            // row reads Not Installed.
            try
            {
                String IISComponentRegKey =
                    "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\InetStp\\Components";
                // Each component is looked up as a named value under the same Components key,
                // using the native registry view.
                matchDataVal = StRegValue.LookupByPath( Db, IISComponentRegKey, keyname, SystemView.Native );
                isInstalled = matchDataVal.BoolValue;
            }
            catch (Exception)
            {
                // failed - normal behavior. Cannot lookup sed values that doesn't exits.
            }

            SdRptTbl.StatusType testResult;
            string componentState = String.Empty;
            if (!isInstalled)
            {
                testResult = SdRptTbl.StatusType.Fail;                
                componentState = "Not Installed";
            }
            else
            {
                testResult = SdRptTbl.StatusType.OK;
                componentState = "Installed";
            }

            // The cells follow the header order: component name first, then its state.
            IISComponentTest.Rows.Add( new TestRow( testResult, new string[] {keyname, componentState} ) );
        }
    }
}
