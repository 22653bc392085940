#region

using System;
using System.Collections.Generic;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

#endregion

namespace Alvovio.Diag.Products
{
    /// <summary>
    ///     This class implements the RHC.ConfigPorts report
    ///     whose purpose is to examine the state of the
    ///     Alvovio EndPoint Protection Ports
    /// </summary>
    public class RHC_ConfigPorts : Reporter
    {
        /// <summary>
        ///     Gets the ProdShortName of the report
        /// </summary>
        public override string ShortName
        {
            get { return "EPConsole"; }
        }

        /// <summary>
        ///     Gets the report category
        /// </summary>
        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.Manageme; }
        }

        /// <summary>
        ///     Gets the report overview.
        /// </summary>
        /// <value>The report overview.</value>
        public override string Overview
        {
            get { return ""; }
        }

        /// <summary>
        ///     Gets the report problem.
        /// </summary>
        /// <value>The report problem.</value>
        public override string Problem
        {
            get { return String.Empty; }
        }

        /// <summary>
        ///     Gets localized title for this report
        /// </summary>
        /// <value>The report title</value>
        public override string Title
        {
            get
            {
                if (Status == SdRptTbl.StatusType.Good)
                {
                    return "| EPConsole_RHC_ConfigPortsTitle_LT|EPConsole_LT| |";
                }
                if (Status == SdRptTbl.StatusType.Bad)
                {
                    return "| EPConsole_RHC_ConfigPortsTitle_LT|EPConsole_LT|not |";
                }

                return "EPConsole_RHC_ConfigPortsUnknown_LT";
            }
        }

        /// <summary>
        ///     Gets the list of KB articles relevant to this report.
        /// </summary>
        public override List<RptKb> RptKbList
        {
            get
            {
                List<RptKb> list = new List<RptKb>();

                list.Add(NewKb("EPConsole_RHC_ConfigPorts_KBTitle1_LT", 0, "", "TECH163787"));

                return list;
            }
        }

        /// <summary>
        ///     Generates the report from a previously obtained scan from the local machine (this code
		///     runs on the user's machine)
        /// </summary>
        /// <returns>The command status</returns>
        public override SdCmdTbl.Status Run()
        {
            List<SEPMConfigPort> Ports = SEPMConfigPort.LookupProductConfigPorts(Db, "SEPM");

            SdSystem Sys = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);

            // Ports whose names start with "IIS" are skipped here, because ChkIISPort checks them
            // against the virtual folder bindings instead of the network table.
            foreach (SEPMConfigPort Port in Ports)
            {
                if (Port.PortName.StartsWith("IIS"))
                {
                    continue;
                }

                // The two database ports are checked only when the console's DBUsed value names
                // that database, so the one not in use is not reported as missing.
                if (Port.PortName.StartsWith("SQL Database"))
                {
                    ChkSqlServerPort(Port, "Sql Server");
                    continue;
                }

                if (Port.PortName.StartsWith("Alvovio Embedded Database"))
                {
                    ChkSqlServerPort(Port, "Sybase");
                    continue;
                }

                // Windows 2000 scans record no owning process for a network row, so that branch
                // can only count the matching rows.
                if (Sys.OsType == SdOs.OsType.Win2000)
                {
                    ChkConfigPort2000(Port);
                }
                else
                {
                    ChkConfigPort(Port);
                }
            }

            string EpConsoleVer = SdProd.GetVersion(Db, "EPConsole");

            // The IIS check runs only when the console version starts with "11.", for example
            // "11.0.6005"; other versions get no IIS result at all.
            if (EpConsoleVer.StartsWith("11."))
            {
                ChkIISPort();
            }

            return SdCmdTbl.Status.Success;
        }

        /// <summary>
        ///     Makes a value safe to be placed inside a quoted SQL literal
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped text</returns>
        private static string SqlText(object value)
        {
            // Doubling each single quote keeps a quote inside the value from ending the SQL
            // literal, so O'Brien becomes O''Brien.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        ///     Checks the configuration for Ports specific to the SQL Embedded Database or SQL Server
        /// </summary>
        /// <param name="Port">The port.</param>
        /// <param name="Server">The server.</param>
        private void ChkSqlServerPort(SEPMConfigPort Port, string Server)
        {
            // Any failure in the lookup is swallowed, so that port then gets no result at all
            // rather than an error line.
            try
            {
                Sql dbVarSelect = new Sql(Db, SdProdVarTbl.ToString());


                dbVarSelect.Where.And(SdProdVarTbl.ShortNameFK, Framework.SqlWhere.Operator.Equals,
                                      "EPConsole");


                dbVarSelect.Where.And(SdProdVarTbl.LookupName, Framework.SqlWhere.Operator.Equals, "DBUsed");

                SdProdVar DBUsed = SdProdVar.Lookup(dbVarSelect);


                if (DBUsed != null)
                {
                    // This is a prefix match, so a DBUsed value such as "Sql Server 2008" still
                    // counts as "Sql Server".
                    if (DBUsed.Value.StartsWith(Server))
                    {
                        ChkConfigPort(Port);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Checks the configuration of the Port
        /// </summary>
        /// <param name="Port">The port.</param>
        private void ChkConfigPort(SEPMConfigPort Port)
        {
            // The match needs the trailing space exactly, so "Optional" without it counts as a
            // required port and is reported as Bad.
            bool Optional = Port.UseType.Equals("Optional ");
            bool IsLocal = Port.PortSide.Equals("LocalPort_LT");

            bool testOk = false;
            bool testNoApp = false;

            try
            {
                const string SelectSql =
                    "SELECT DISTINCT p.ProcessName_LTH FROM ProcessTbl p, NetworkRowTbl t WHERE p.ProcessID_LTH = t.ProcessId_LTH AND t.Protocol_LTH='{0}' AND t.{1}='{2}' AND t.State_LTHD='{3}'";

                // The column name is built from PortSide plus "H", so PortSide must be a real
                // column stem without its "H" suffix. It is not quoted, so it must come from
                // configuration only.
                string SqlQry = string.Format(SelectSql, SqlText(Port.PortType), Port.PortSide + "H", Port.Port,
                                              SqlText(Port.PortState));

                DataTable Table = Sql.ExecuteRows(Db, SqlQry, DbException.Throw.Yes);
                if (Table != null && Table.Rows.Count > 0)
                {
                    // this one way to compare Port and process name 
                    // but it depends on install program use right naming 
                    // also, some name are not right like 
                    // Name: Other EPS Manager Listening Port (TCP)
                    // Port:908	TCP	 Name/PID: dooh.exe / 4
                    string actualExe = "";

                    // The owning exe loses its extension so that "dooh.exe" is compared with the
                    // process name "dooh". A name with no dot leaves actualExe empty, and that
                    // never matches a row.
                    int index = Port.OwningExe.LastIndexOf('.');
                    if (index != -1)
                    {
                        actualExe = Port.OwningExe.Remove(index);
                    }
                    foreach (DataRow Row in Table.Rows)
                    {
                        // The compare is ordinal and case-sensitive, so a process name that
                        // differs only in case is treated as another application.
                        if (actualExe.CompareTo(Row[0].ToString()) == 0)
                        {
                            testOk = true;
                            break;
                        }
                    }

                    // AddTestErrorInfo will not contain actual used exe. 
                }
                else
                {
                    testNoApp = true;
                }
            }
            catch (Exception)
            {
                // A failed query is reported the same way as a port that no process holds.
                testNoApp = true;
            }

            string text;

            if (testOk)
            {
                // GOOD CONFIG
                text = "| EPConsole_RHC_ConfigPorts_TestOk_LT|" +
                       Port.PortName + "|" + Port.OwningExe + "|" + Port.Port + "|" +
                       Port.PortState + "|";
                AddTest(new RptTestSingleCol("ConfigPorts", SdRptTbl.StatusType.Good, text));
            }
            else if (testNoApp)
            {
                // NO APPLICATION HOLDS THE PORT
                AddTestErrorInfo("EPConsole_RHC_ConfigPorts_TestNoApp_LT",
                                 Port.PortName, Port.OwningExe, Port.Port,
                                 Port.PortState, " ", Optional);
            }
            else if (IsLocal)
            {
                // SOME ONE RESERVE THE PORT
                AddTestErrorInfo("EPConsole_RHC_RHC_ConfigPorts_TestDiffApp_LT",
                                 Port.PortName, Port.OwningExe, Port.Port,
                                 Port.PortState, "", Optional);
            }
            else
            {
                // REMOTE SIDE LISTENING ON THIS LOCAL PORT IS ERROR
                AddTestErrorInfo("EPConsole_RHC_ConfigPorts_TestRemoteApp_LT",
                                 Port.PortName, Port.OwningExe, Port.Port,
                                 Port.PortState, "", Optional);
            }
        }

        /// <summary>
        ///     Adds the test error info.
        /// </summary>
        /// <param name="textFormat">The text format.</param>
        /// <param name="name">The name.</param>
        /// <param name="exe">The owning exe.</param>
        /// <param name="port">The port.</param>
        /// <param name="State">The State.</param>
        /// <param name="actualexe">The actualexe.</param>
        /// <param name="Optional">if set to <c>true</c> [optional].</param>
        private void AddTestErrorInfo(string textFormat, string name, string exe, int port, string State,
                                      string actualexe, bool Optional)
        {
            string text;

            // Optional ports drop to Advisory with an "optional" marker, while required ports are
            // Bad. The actualexe text is written only in the optional form.
            if (Optional == true)
            {
                text = "| " + textFormat + "|" + name + "|" +
                       exe + "|optional |" + port + "|" +
                       State + "|" + actualexe + "|";
                AddTest(new RptTestSingleCol("ConfigPorts", SdRptTbl.StatusType.Advisory, text));
            }
            else
            {
                text = "| " + textFormat + "|" + name + "|" +
                       exe + "| |" + port + "|" +
                       State + "| |";
                AddTest(new RptTestSingleCol("ConfigPorts", SdRptTbl.StatusType.Bad, text));
            }
        }

        /// <summary>
        ///     Checks the port for W2K only
        /// </summary>
        /// <param name="Port">The port.</param>
        private void ChkConfigPort2000(SEPMConfigPort Port)
        {
            string SelectSql =
                "SELECT * from NetworkRowTbl WHERE Type='{0}' AND {1}='{2}' AND State='{3}'";
            string SqlQry = string.Format(SelectSql, SqlText(Port.PortType), Port.PortSide + "H", Port.Port,
                                          SqlText(Port.PortState));
            DataTable Table = Sql.ExecuteRows(Db, SqlQry, DbException.Throw.Yes);

            string myTestName;
            // Each matching network row is returned, so these row-count branches tell how many
            // rows hold the port.
            if (Table == null || Table.Rows.Count == 0)
            {
                myTestName = "| EPConsole_RHC_ConfigPorts_Test2KNoApp_LT||" + Port.PortName + "|" +
                             Port.Port + "|" +
                             Port.PortState;
                AddTest(new RptTestSingleCol("ConfigPorts", SdRptTbl.StatusType.Bad, myTestName));
                return;
            }

            if (Table.Rows.Count == 1)
            {
                myTestName = "| EPConsole_RHC_ConfigPorts_Test2KSingleApp_LT||" + Port.PortName + "|" +
                             Port.Port + "|" +
                             Port.PortState;
                AddTest(new RptTestSingleCol("ConfigPorts", SdRptTbl.StatusType.Good, myTestName));
            }
            else
            {
                myTestName = "| EPConsole_RHC_ConfigPorts_Test2KApp_LT||" + Port.PortName + "|" +
                             Port.Port + "|" +
                             Port.PortState;
                AddTest(new RptTestSingleCol("ConfigPorts", SdRptTbl.StatusType.Advisory, myTestName));
            }
        }

        /// <summary>
        ///     Checks the IIS port
        /// </summary>
        private void ChkIISPort()
        {
            SEPMConfigPort SepmIISPort = null;

            try
            {
                // If the lookup throws, SepmIISPort stays null, and the later uses of
                // SepmIISPort.Port throw inside the try below; that exception is only logged.
                SepmIISPort = SEPMConfigPort.LookupConfigPort(Db, "SEPM", "IIS");
            }
            catch (Exception)
            {
                AddTest(new RptTestSingleCol("IISPortNotFound", SdRptTbl.StatusType.Bad,
                                             "EPConsole_RHC_ConfigPorts_TestIISPortNotFound_LT"));
            }

            bool IisPortSame = false;


            string IisRootDir = FsRegMap.GetPath(Db, "EPConsole.Folder.TargetDir");
            // The root path gets "\Inetpub\;" appended before it is used as a LIKE prefix, so only
            // Path values that start with that exact text are found.
            IisRootDir += @"\Inetpub\;";

            try
            {
                string iisSql = String.Format("select ParentIdFk from IISPropertyTbl where Name='Path' and Value LIKE '{0}%'",
                    SqlText(IisRootDir));

                DataTable IisRows = Sql.ExecuteRows(Db, iisSql, DbException.Throw.Yes);

                if (IisRows != null && IisRows.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in IisRows.Rows)
                    {
                        // ParentIdFk must parse as an int; a bad value throws and ends the loop
                        // through the logging catch.
                        int dirRowId = Int32.Parse(row[0].ToString());

                        // check each dir IIS        
                        IisPortSame = IsIISPortSame
                            (SepmIISPort.Port, dirRowId, IisPortSame);

                        // The secure binding is checked for every folder visited, even the one
                        // whose port matched, before the loop stops.
                        DoesIISDoSSL(SepmIISPort.Port, dirRowId);

                        // if IisPortSame is true
                        // IIS virtual dir uses right port
                        if (IisPortSame == true)
                        {
                            // at least one of the site uses right port
                            break;
                        }
                    }
                }
                else
                {
                    string virtualDir;
                    virtualDir = "| EPConsole_RHC_ConfigPorts_TestIISNoVD_LT|"
                                 + IisRootDir;
                    AddTest(new RptTestSingleCol("IISVDtest", SdRptTbl.StatusType.Bad,
                                                 virtualDir));
                }
            }
            catch (Exception er)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Error, er.Message);
            }
        }

        /// <summary>
        ///     Determines whether [is IIS port same] [the specified port].
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="dirRowId">The dir row id.</param>
        /// <param name="iisPorstSame">if set to <c>true</c> [iis porst same].</param>
        /// <returns>
        ///     <c>true</c> if [is IIS port same] [the specified port]; otherwise,
        ///     <c>false</c>.
        /// </returns>
        private bool IsIISPortSame(int port, int dirRowId, bool iisPorstSame)
        {
            // The incoming flag is kept, so a match found earlier stays true even if this folder's
            // port differs.
            bool IisPortSame = iisPorstSame;

            try
            {
                Tables.IISDir IisDir = Tables.IISDir.LookupByRowId(Db, dirRowId);

                // get bindings
                IISProperty serverBinding = IisDir.LookupProperty(Db,
                                                                  "ServerBindings", true);

                string bindingValue = serverBinding.Value;

                char[] splitter1 = {':'};

                // Iis can running on multiple port 
                // However EPS 9.02 uses single port right 
                string[] ports = bindingValue.Split(splitter1,
                                                    StringSplitOptions.RemoveEmptyEntries);

                int dirport = 0;
                if ((ports != null) && (ports.Length >= 1))
                {
                    dirport = Int32.Parse(ports[0]);

                    if (dirport == port)
                    {
                        IisPortSame = true;
                    }
                }

                if (IisPortSame == true)
                {
                    string dirname = "| EPConsole_RHC_ConfigPorts_TestIISPortMatch_LT|" +
                                     IisDir.Path + "|" +
                                     port + "|";

                    AddTest(new RptTestSingleCol("IISPortMatch", SdRptTbl.StatusType.Good, dirname));
                }
                else
                {
                    string dirname = "| EPConsole_RHC_ConfigPorts_TestIISPortNoMatch_LT|" +
                                     port + "|" +
                                     IisDir.Path + "|" +
                                     dirport + "|";

                    // A port that does not match is still recorded with Good status; only the text
                    // key tells it apart from a match.
                    AddTest(new RptTestSingleCol("IISPortMatch", SdRptTbl.StatusType.Good, dirname));
                }
            }
            catch (Exception er)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Error, er.Message);
            }
            return IisPortSame;
        }

        /// <summary>
        ///     Does the IIS do SSL.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="dirRowId">The dir row id.</param>
        /// <returns></returns>
        private bool DoesIISDoSSL(int port, int dirRowId)
        {
            Tables.IISDir IisDir = null;

            bool IisDoSSlp = false;
            try
            {
                IisDir = Tables.IISDir.LookupByRowId(Db, dirRowId);

                // get bindings
                IISProperty serverBinding = IisDir.LookupProperty(Db,
                                                                  "SecureBindings", true);

                string bindingValue = serverBinding.Value;

                char[] splitter1 = {':'};

                int sslport;

                // Iis can running on multiple port 
                // However EPS 9.02 uses single port right 
                string[] ports1 = bindingValue.Split(splitter1,
                                                     StringSplitOptions.RemoveEmptyEntries);

                if ((ports1 != null) && (ports1.Length >= 1))
                {
                    // The same first-piece rule is used as for ServerBindings, so ":443:" gives
                    // 443. The result is compared with the SEPM IIS port, not with a separate SSL
                    // port.
                    sslport = Int32.Parse(ports1[0]);

                    if (sslport == port)
                    {
                        string dirname = "| EPConsole_RHC_ConfigPorts_TestIISSSL_LT|" +
                                         IisDir.Path + "|" +
                                         sslport + "|";

                        AddTest(new RptTestSingleCol("IISPortMatch", SdRptTbl.StatusType.Good, dirname));
                        IisDoSSlp = true;
                    }
                }

                if (!IisDoSSlp)
                {
                    string dirname = "| EPConsole_RHC_ConfigPorts_TestIISNoSSL_LT|" + IisDir.Path + "|" +
                                     port + "|";

                    AddTest(new RptTestSingleCol("IISPortMatch", SdRptTbl.StatusType.Good, dirname));
                }
            }
            catch (Exception)
            {
                // A missing SecureBindings property or a parse failure is reported as no secure
                // binding, with a blank path if the folder lookup itself failed.
                string strPath;

                if (IisDir != null)
                {
                    strPath = "| EPConsole_RHC_ConfigPorts_TestIISNoSSL_LT|" + IisDir.Path + "|" +
                              port + "|";
                }
                else
                {
                    strPath = "| EPConsole_RHC_ConfigPorts_TestIISNoSSL_LT| |" + port + "|";
                }

                AddTest(new RptTestSingleCol("IISPortMatch", SdRptTbl.StatusType.Good, strPath));
            }
            return IisDoSSlp;
        }
    }
}
