using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Analyzes the Server.Xml file and add the ports into the SEPMConfigPorts tables.
    /// </summary>
    public class ScConfigPorts : Collector
    {
        public const string LOCAL_PORT = "LocalPort_LT";
        public const string REMOTE_PORT = "RemotePort_LT";
        public const string PORT_STATE_LISTEN = "Listen_LT";
        public const string PORT_STATE_ESTABLISHED = "Established_LT";

        private string _DbHost;
        private string _DbName;
        private string _DbUsed;
        private string _DbUser;
        private string _DbPassword;
        private string _DbTestQuery;

        public override SdCmdTbl.Status Run()
        {
            // Every port row and product variable the parsers write goes into one transaction,
            // which ends only when all three parsers return.
            Sql.TransactionBegin(Db);

            // open the sepm_server.xml file and config.properties file
            string targetDir = FsRegMap.GetPath(Db, "EPConsole.Folder.TargetDir");
            string productVersion = SdProd.GetVersion(Db, "EPConsole");
            // These two objects are built and dropped; their results are not used.
            new SdVersion(SdVersion.Type.Product, productVersion);
            new SdVersion(SdVersion.Type.Product, "12.1");

            ParseServerXml(targetDir);
            // Runs after ParseServerXml and sees the database fields it set; a value it does not
            // set keeps the server.xml value and is written again.
            ParseRootXml(targetDir);
            ParseConfigProperties(targetDir, productVersion);
            Sql.TransactionEnd(Db);
            return SdCmdTbl.Status.Ok;
        }

        private bool ParseServerXml(string TargetDir)
        {
            string ServerFilePath = Path.Combine(TargetDir, @"tomcat\conf\server.xml");
            if (!File.Exists(ServerFilePath))
            {
                return false;
            }
            XmlTextReader xmlTextReader = null;
            XmlNode root = null;
            XmlDocument doc = new XmlDocument();
            try
            {
                xmlTextReader = new XmlTextReader(ServerFilePath);
                if (xmlTextReader == null)
                {
                    return false;
                }
                xmlTextReader.XmlResolver = null;
                doc.Load(xmlTextReader);
                root = doc.DocumentElement;
            }
            catch (Exception)
            {
                return false;
            }
            // [XmlRootNode] 11.0 MP1 adds RFC 971 changes (Shutdown tomcat through TCP API)
            WriteSEPMPort(root, "Tomcat Shutdown");
            
            XmlNode server = root.FirstChild;
            if (server == null)
            {
                return false;
            }
            
            XmlNode connector = server["Connector"]; // [XmlConnectorNode]
            WriteSEPMPort(connector, "Remote Console Logon");

            XmlNode engine = server["Engine"];
            XmlNode resourceNode = null;
            if (engine != null)
            {
                resourceNode = engine["Host"];
            }
            XmlNode node;
            if (resourceNode != null)
            {
                node = resourceNode["Context"];
                if (node != null)
                {
                    resourceNode = node;
                }
                node = resourceNode["ResourceParams"];
                if (node != null)
                {
                    resourceNode = node;
                }
                ParseResourceParams(resourceNode); // [XmlResourceNode]
            }
            if (EPConsole.Local.MajorRelease == EPConsole.MajorRelease.SEP_12_1_2)
            {
                // The second sibling is the next server block, skipping the node in between, such
                // as whitespace or a comment.
                XmlNode nextServer = server.NextSibling.NextSibling;
                if (nextServer != null)
                {
                    XmlNode rmmConnector = nextServer["Connector"];
                    WriteSEPMPort(rmmConnector, "Remote Monitoring & Management");
                }
            }
            return true;
        }

        private bool WriteSEPMPort(XmlNode node, string portName)
        {
            // Throws if node is null, as when server.xml has no Connector element.
            XmlAttribute PortNode = node.Attributes["port"];
            if (PortNode == null || String.IsNullOrEmpty(PortNode.Value))
            {
                return false;
            }
            // Every server.xml port is recorded as a required TCP listener owned by SemSvc.exe.
            WritePort("Server.xml", portName, PortNode.Value, "SemSvc.exe", ScConfigPorts.LOCAL_PORT, ScConfigPorts.PORT_STATE_LISTEN, "TCP", "Required");
            
            return true;
        }

        private void WritePort(string Source, string portName, string port, string exe, string portSide, string portState, string portType, string Use)
        {
            try
            {
                // A value that is not a number throws here; it is only logged and the row is
                // skipped.
                int iPort = int.Parse(port);
                Sql sql = new Sql(Db, SEPMConfigPortsTbl.ToString());
                sql.AddField(SEPMConfigPortsTbl.Product_LTH, "SEPM");
                sql.AddField(SEPMConfigPortsTbl.Source_LTH, Source);
                sql.AddField(SEPMConfigPortsTbl.PortName_LTH, portName);
                sql.AddField(SEPMConfigPortsTbl.Port_LTH, iPort);
                sql.AddField(SEPMConfigPortsTbl.PortType_LTH, portType);
                sql.AddField(SEPMConfigPortsTbl.PortSide_LTHD, portSide);
                sql.AddField(SEPMConfigPortsTbl.PortState_LTHD, portState);
                sql.AddField(SEPMConfigPortsTbl.OwningExe_LTH, exe);
                sql.AddField(SEPMConfigPortsTbl.UseType_LTH, Use);
                sql.Insert();
            }
            catch (Exception except)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Warning, except.Message);
            }
        }

        private void ParseResourceParams(XmlNode resourceNode)
        {
            foreach (XmlNode node in resourceNode.ChildNodes)
            {
                string name = string.Empty;
                string value = string.Empty;

                try
                {
                    // A child without name or value ends the whole loop, so the product variables
                    // are written only from the pairs read before it.
                    name = node["name"].InnerText; // [XmlNodeName]
                    value = node["value"].InnerText;
                }
                catch (Exception)
                {
                    return;
                }
                switch (name)
                {
                    case "url":
                        if (value.Contains("sybase"))
                        {
                            int iHost = value.IndexOf("Tds:") + 4;
                            int iColon = value.IndexOf(':', iHost);
                            _DbHost = value.Substring(iHost, iColon - iHost);
                            int iPort = value.IndexOf("/?", iHost);
                            string port = value.Substring(iColon + 1, iPort - iColon - 1);
                            _DbUsed = "Sybase";
                            this.WritePort("Server.xml", "Sybase", port, "dbsrv9.exe", ScConfigPorts.LOCAL_PORT, ScConfigPorts.PORT_STATE_LISTEN, "TCP", "Required");
                        }
                        else if (value.Contains("sqlserver"))
                        {
                            int iHost = value.IndexOf("sqlserver:") + 10;
                            int iColon = value.IndexOf(':', iHost);
                            int iSlash = value.IndexOf('/', iColon);
                            int iSemicolon = value.IndexOf(';', iSlash);
                            _DbHost = value.Substring(iHost, iColon - iHost);
                            string port = value.Substring(iColon + 1, iSlash - iColon - 1);
                            _DbName = value.Substring(iSlash + 1, iSemicolon - iSlash - 1);
                            _DbUsed = "Sql Server";
                            // A local server is recorded as a listener for sqlservr.exe; a remote
                            // one as an established client connection from semsvc.exe.
                            if (IsDbHostLocal() == true)
                            {
                                this.WritePort("Server.xml", "SqlServer", port, "sqlservr.exe", ScConfigPorts.LOCAL_PORT, ScConfigPorts.PORT_STATE_LISTEN, "TCP", "Required");
                            }
                            else
                            {
                                this.WritePort("Server.xml", "Sql Client", port, "semsvc.exe", ScConfigPorts.REMOTE_PORT, ScConfigPorts.PORT_STATE_ESTABLISHED, "TCP", "Required");
                            }
                        }
                        break;

                    case "username":
                        _DbUser = value;
                        break;

                    case "password":
                        _DbPassword = value;
                        break;

                    case "validationQuery":
                        _DbTestQuery = value;
                        break;

                    default:
                        break;
                }
            }
            // Only values that were found are written, so an empty value never overwrites an
            // earlier one.
            if (!string.IsNullOrEmpty(_DbHost))
            {
                new SdProdVar("EPConsole", "DBHost", SdProdVarTbl.ValueType.Value, _DbHost).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbName))
            {
                new SdProdVar("EPConsole", "DbName", SdProdVarTbl.ValueType.Value, _DbName).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbUsed))
            {
                new SdProdVar("EPConsole", "DBUsed", SdProdVarTbl.ValueType.Value, _DbUsed).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbUser))
            {
                new SdProdVar("EPConsole", "DBUser", SdProdVarTbl.ValueType.Value, _DbUser).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbPassword))
            {
                new SdProdVar("EPConsole", "DBPass", SdProdVarTbl.ValueType.Value, _DbPassword).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbTestQuery))
            {
                new SdProdVar("EPConsole", "DbValidationQuery", SdProdVarTbl.ValueType.Value, _DbTestQuery).Write(Db);
            }
        }

        private bool IsDbHostLocal()
        {
            if ((ChkIfLocalHostName() == true) || (ChkIfLocalIP() == true))
            {
                return true;
            }
            return false;
        }

        private bool ChkIfLocalHostName()
        {
            bool bLocal = false;
            string DbHosttemp = StripLeadingCharFromDBHost();
            try
            {
                // Exact, case-sensitive compare, so "LOCALHOST" does not count as local.
                if (DbHosttemp.CompareTo("localhost") == 0)
                {
                    bLocal = true;
                    return bLocal;
                }
                if (DbHosttemp.CompareTo("127.0.0.1") == 0)
                {
                    bLocal = true;
                    return bLocal;
                }

                SqlWhere where = new SqlWhere("Name_LTH='ComputerNamePhysicalDnsHostname' and Type_LTHD='ComputerName_LT'");
                OsVar comp = OsVar.Lookup (Db, where);
                // Throws if no such OsVar row exists, and the catch then treats the host as not
                // local.
                if (DbHosttemp.Equals(comp.Value))
                {
                    bLocal = true;
                }
            }
            catch (Exception)
            { }
            return bLocal;
        }

        private bool ChkIfLocalIP()
        {
            try
            {
                string DbHosttemp = StripLeadingCharFromDBHost();

                // Quotes are doubled so a host name with an apostrophe cannot break the filter.
                SqlWhere where = new SqlWhere("TypeI='3' and Address='" + DbHosttemp.Replace("'", "''") + "'");
                NicIp ip = NicIp.Lookup(Db, where);
                // Reaching here means the lookup did not throw, which is taken to mean the address
                // is one of this machine's addresses.
                return true;
            }
            catch (Exception)
            { }
            return false;
        }

        private string StripLeadingCharFromDBHost()
        {
            if (_DbHost.StartsWith("//"))
            {
                return (_DbHost.Remove(0, 2));
            }
            return _DbHost;
        }
        
        private bool ParseRootXml(string TargetDir)
        {
            string ServerFilePath = Path.Combine(TargetDir, @"tomcat\conf\Catalina\localhost\ROOT.xml");
            if (!File.Exists(ServerFilePath))
            {
                return false;
            }
            // Unlike ParseServerXml, load errors here are not caught and reach Run, so the
            // transaction is never ended.
            XmlTextReader xmlTextReader = new XmlTextReader(ServerFilePath);
            // With no resolver, external entities and DTDs named in the file are not fetched.
            xmlTextReader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlTextReader);
            XmlNode root = doc.DocumentElement; // [XmlRootNode]
            XmlNode resourceNode = root.FirstChild;

            // for 12.1
            foreach (XmlAttribute attrib in resourceNode.Attributes)
            {
                switch (attrib.Name)
                {
                    case "url":
                        if (attrib.Value.Contains(":ianywhere:"))
                        {
                            ParseIAnywhere(attrib);
                        }
                        else if (attrib.Value.Contains("sqlserver"))
                        {
                            ParseSqlServer(attrib);
                        }
                        break;

                    case "username":
                        _DbUser = attrib.Value;
                        break;

                    case "password":
                        _DbPassword = attrib.Value;
                        break;

                    case "validationQuery":
                        _DbTestQuery = attrib.Value;
                        break;

                    default:
                        break;
                }
            }

            if (!string.IsNullOrEmpty(_DbHost))
            {
                new SdProdVar("EPConsole", "DBHost", SdProdVarTbl.ValueType.Value, _DbHost).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbName))
            {
                new SdProdVar("EPConsole", "DbName", SdProdVarTbl.ValueType.Value, _DbName).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbUsed))
            {
                new SdProdVar("EPConsole", "DBUsed", SdProdVarTbl.ValueType.Value, _DbUsed).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbUser))
            {
                new SdProdVar("EPConsole", "DBUser", SdProdVarTbl.ValueType.Value, _DbUser).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbPassword))
            {
                new SdProdVar("EPConsole", "DBPass", SdProdVarTbl.ValueType.Value, _DbPassword).Write(Db);
            }
            if (!string.IsNullOrEmpty(_DbTestQuery))
            {
                new SdProdVar("EPConsole", "DbValidationQuery", SdProdVarTbl.ValueType.Value, _DbTestQuery).Write(Db);
            }
            return true;
        }

        private void ParseIAnywhere(XmlAttribute attrib)
        {
            // Example: "...;port=2638;..." gives "2638"; the port value must end with ";".
            int iPort = attrib.Value.IndexOf("port=") + 5;
            int iEndPort = attrib.Value.IndexOf(";", iPort);
            string port = attrib.Value.Substring(iPort, iEndPort - iPort);
            _DbUsed = "SQL Anywhere";
            this.WritePort("ROOT.xml", "SQL Anywhere", port, "dbsrv11.exe", ScConfigPorts.LOCAL_PORT, ScConfigPorts.PORT_STATE_LISTEN, "TCP", "Required");
        }

        private void ParseSqlServer(XmlAttribute attrib)
        {
            int iHost = attrib.Value.IndexOf("sqlserver:") + 10;
            int iColon = attrib.Value.IndexOf(':', iHost);
            // Searched from the host start, so the slashes after "sqlserver:" are found first and
            // the port and database slices come out wrong when the url is "//host:port/db".
            int iSlash = attrib.Value.IndexOf('/', iHost);
            int iSemicolon = attrib.Value.IndexOf(';', iHost);
            _DbHost = attrib.Value.Substring(iHost, iColon - iHost);
            _DbHost = attrib.Value.Substring(iHost, iColon - iHost);
            // This last assignment is the one kept: it starts one character further, so
            // "//db1:1433" gives "/db1:" and not "//db1".
            _DbHost = attrib.Value.Substring(iHost + 1, iColon - iHost);
            string port = attrib.Value.Substring(iColon + 1, iSlash - iColon - 1);
            _DbName = attrib.Value.Substring(iSlash + 1, iSemicolon - iSlash - 1);
            _DbUsed = "Sql Server";
            if (IsDbHostLocal() == true)
            {
                this.WritePort("ROOT.xml", "SqlServer", port, "sqlservr.exe", ScConfigPorts.LOCAL_PORT, ScConfigPorts.PORT_STATE_LISTEN, "TCP", "Required");
            }
            else
            {
                this.WritePort("ROOT.xml", "Sql Client", port, "semsvc.exe", ScConfigPorts.REMOTE_PORT, ScConfigPorts.PORT_STATE_ESTABLISHED, "TCP", "Required");
            }
        }

        private void UpdateProductVar(string lookupname, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            Sql<SdProdVarTbl> sqlVal = new Sql<SdProdVarTbl>(Db);
            sqlVal.AddField(SdProdVarTbl.Value, value);
            sqlVal.Where.And<string>(SdProdVarTbl.ShortNameFK, SqlWhere.Operator.Equals, "EPConsole");
            sqlVal.Where.And<string>(SdProdVarTbl.LookupName, SqlWhere.Operator.Equals, lookupname);
            sqlVal.Update();
        }

        /// <summary>
        /// The .properties file is a series of comments and name value pairs connected with an = character.
        /// 
        /// ####################
        /// #ENDPOINT
        /// ####################
        /// 
        /// #EndPoint.AutoUpgrade.Delay.Time.Factor=1
        /// #EndPoint.AutoUpgrade.Do.Not.Contact.IS=N
        /// #EndPoint.Proactive.Protection=1
        /// endpoint.upgrade.download.dir=download  
        /// 
        /// </summary>
        /// <param name="TargetDir"></param>
        /// <param name="Version"></param>
        private void ParseConfigProperties(string TargetDir, string Version)
        {
            try
            {
                // Each default port is written once: the value from the file when it has one,
                // otherwise the default number.
                List<EPConsoleConfigPort> ConfigPortsList = EPConsoleConfigPorts.GetDefaultConfigPorts(Version);

                // read .properties file
                string SemsvcPropertiesFilePath = Path.Combine(TargetDir, @"tomcat\etc\conf.properties");
                Os.FileInfo SemsvcPropertiesFile = Os.FileInfo.LookupByPath(Db, SemsvcPropertiesFilePath, SystemView.Active);
                // When the file's contents were not collected, no port rows are written, not even
                // the defaults.
                if (SemsvcPropertiesFile.AreContentsCollected == false)
                {
                    return;
                }
                
                // Lines starting with "#" are comments and are skipped, as in the example above.
                Dictionary<string, string> FolderList = ConfigFileInfo.LookupAll(Db, SemsvcPropertiesFile.UID, "#");
                foreach (EPConsoleConfigPort ConfigPortsrow in ConfigPortsList)
                {
                    try
                    {
                        string PortNumberString;
                        FolderList.TryGetValue(ConfigPortsrow.SourcePortName, out PortNumberString);
                        if (string.IsNullOrEmpty(PortNumberString))
                        {
                            this.WritePort("config.properties", ConfigPortsrow.PortExternalName, ConfigPortsrow.DefaultPortNumber.ToString(), ConfigPortsrow.OwningExe, ConfigPortsrow.PortSide, ConfigPortsrow.PortState, ConfigPortsrow.PortType, ConfigPortsrow.UseType);
                        }
                        else
                        {
                            this.WritePort("config.properties", ConfigPortsrow.PortExternalName, PortNumberString, ConfigPortsrow.OwningExe, ConfigPortsrow.PortSide, ConfigPortsrow.PortState, ConfigPortsrow.PortType, ConfigPortsrow.UseType);
                        }
                    }
                    catch (KeyNotFoundException)
                    {
                        this.WritePort("config.properties", ConfigPortsrow.PortExternalName, ConfigPortsrow.DefaultPortNumber.ToString(), ConfigPortsrow.OwningExe, ConfigPortsrow.PortSide, ConfigPortsrow.PortState, ConfigPortsrow.PortType, ConfigPortsrow.UseType);
                    }
                }
            }
            catch (Exception e)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Warning, e.Message);
            }
        }
    }
}
