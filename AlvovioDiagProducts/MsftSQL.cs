/*
 * Finds Microsoft SQL Server instances and SQL Native Client installs from registry data and turns
 * version strings into named releases. MsftSQL.Init reads the instance list under the SQL key,
 * repeats the read under the Wow6432Node key on 64-bit systems, and builds one MsftSQLI per listed
 * instance plus one MsftSQLNC per native client key to probe. Each product's FindProduct checks
 * its registry key; an installed MsftSQLI writes a MsftSQLVC row, records its row id, and maps
 * client tools, error dump and install folders under MsftSQLVar names suffixed with the instance
 * name. The static helpers query installed products by short name and map version text to the
 * Versions enum and a display name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using DirectoryInfo = Alvovio.Diag.Os.DirectoryInfo;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Plugin entry point; its static helpers read back rows of the products that Init creates and
    /// parse their version strings.
    /// </summary>
    public class MsftSQL : IPlugin
    {
        /// <summary>
        /// Members run in release order, each release followed by its service packs, so a later
        /// build has a larger value; SQL_Unknown is 0, the default of the enum.
        /// </summary>
        public enum Versions
        {
            SQL_Unknown = 0,
            SQL_2000,
            SQL_2000_SP1,
            SQL_2000_SP2,
            SQL_2000_SP3,
            SQL_2000_SP4,
            SQL_2005,
            SQL_2005_SP1,
            SQL_2005_SP2,
            SQL_2005_SP3,
            SQL_2005_SP4,
            SQL_2008,
            SQL_2008_SP1,
            SQL_2008_SP2,
            SQL_2008_SP3,
            SQL_2008_R2,
            SQL_2008_R2_SP1,
            SQL_2008_R2_SP2,
            SQL_2012,
            /// <summary>
            /// Shares the numeric value of SQL_2000, so either name compares equal to the other.
            /// </summary>
            SqlServer_2000 = SQL_2000,
        };

        public void Init(ObjectName source)
        {
            // Opens the database named after this plugin; the collector writes registry data into
            // it and StRegValue lookups read it back.
            Db db = App.Current.Sdb.OpenDb(new ObjectName(this));
            RegistryCollector collector = new RegistryCollector(db);
            // Each pass fills the list anew with the value ids of its key.
            List<long> data = new List<long>();

            // Open the top key
            collector.CollectKeyValues(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL server" + @"\Instance Names\SQL", SystemView.Source, out data);
            // Each registry value under Instance Names\SQL gives one instance: the value name
            // becomes InstanceName and the value data becomes InstanceID, passed in that order to
            // the constructor; the reference is not kept.
            foreach (long regId in data)
            {
                StRegValue regValue = StRegValue.Lookup(db, regId);
                MsftSQLI instance = new MsftSQLI(regValue.Value, regValue.Name, false);
            }
            // The system row is keyed by the execution directory; only a 64-bit architecture gets
            // the second pass over the Wow6432Node view, so instances listed there are created
            // too, flagged with isWowNode true.
            SdSystem system = DbVarClass<SdSystem>.Lookup(db, App.Current.ExecutionDir);
            if (system.Architecture == Alvovio.Diag.Framework.SdOs.OsArchitecture.Bit64)
            {
                collector.CollectKeyValues(MsftSQLVar.Key.BaseWow + @"\Instance Names\SQL", SystemView.Source, out data);
                foreach (long regId in data)
                {
                    StRegValue regValue = StRegValue.Lookup(db, regId);
                    MsftSQLI instance = new MsftSQLI(regValue.Value, regValue.Name, true);
                }
            }
            // Two native client probes, each reading the "Version" value of its key; Path.Combine
            // joins Base and the relative key with a backslash on Windows.
            new MsftSQLNC(Path.Combine(MsftSQLVar.Key.Base, @"SQLNCLI10\CurrentVersion"), "Version");
            new MsftSQLNC(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Native Client\CurrentVersion", "Version");
        }

        /// <summary>
        /// Both conditions are joined with And, so a row must have the short name used by MsftSQLI
        /// and status Installed; rows with other statuses are left out.
        /// </summary>
        public static ICollection<SdProd> GetInstalledSqlServers(Db db)
        {
            // Lookup all products tables that that are installed
            SqlWhere where = new SqlWhere();
            where.And<string>(SdProdTbl.ShortName, SqlWhere.Operator.Equal, "MsftSQL");
            where.And<int>(SdProdTbl.StatusI, SqlWhere.Operator.Equal, (int)SdProdTbl.ProductStatus.Installed);
            return SdProd.LookupList(db, where);
        }

        /// <summary>
        /// Same query as GetInstalledSqlServers but for the short name used by MsftSQLNC.
        /// </summary>
        public static ICollection<SdProd> GetInstalledSqlClients(Db db)
        {
            // Lookup all products tables that that are installed
            SqlWhere where = new SqlWhere();
            where.And<string>(SdProdTbl.ShortName, SqlWhere.Operator.Equal, "MsftSQLNC");
            where.And<int>(SdProdTbl.StatusI, SqlWhere.Operator.Equal, (int)SdProdTbl.ProductStatus.Installed);
            return SdProd.LookupList(db, where);
        }

        /// <summary>
        /// Reads up to three dot-separated integers as major, minor and build; any further part is
        /// ignored. For "10.50.2500.0", major 10 goes to HandleVer10 with minor 50 and build 2500,
        /// giving SQL_2008_R2_SP1. A null string or a non-numeric part throws inside the try, and
        /// the catch returns SQL_Unknown with "Unknown SQL Server".
        /// </summary>
        public static Versions GetServerVersion(string strVersion, out string ServerName)
        {
            Versions version;
            int MajorVersion = 0, MinorVersion = 0, SP_Version = 0;

            try
            {
                string[] sqlversion = strVersion.Split('.');

                // Split always returns at least one element, so this holds even for an empty
                // string, whose single empty part then fails int.Parse and lands in the catch.
                if (sqlversion.Length >= 1)
                {
                    MajorVersion = int.Parse(sqlversion[0]);
                    if (sqlversion.Length >= 2)
                        MinorVersion = int.Parse(sqlversion[1]);
                    if (sqlversion.Length >= 3)
                        SP_Version = int.Parse(sqlversion[2]);
                }

                switch (MajorVersion)
                {
                case 8:
                    version = HandleVer8(MinorVersion, SP_Version, out ServerName);
                    break;
                case 9:
                    version = HandleVer9(MinorVersion, SP_Version, out ServerName);
                    break;
                case 10:
                    version = HandleVer10(MinorVersion, SP_Version, out ServerName);
                    break;
                // Major 11 ignores minor and build and is always reported as SQL_2012.
                case 11:
                    version = Versions.SQL_2012;
                    ServerName = "Microsoft SQL Server 2012";
                    break;
                default:
                    ServerName = "Unknown SQL Server";
                    version = Versions.SQL_Unknown;
                    break;
                }
            }
            catch (Exception)
            {
                ServerName = "Unknown SQL Server";
                return Versions.SQL_Unknown;
            }

            return version;
        }

        /// <summary>
        /// Thresholds are tested from the highest build down, so the first match wins; for
        /// "8.00.760", minor 0 and build 760 pass the 760 test and give SP3. Any minor other than 0
        /// gives the base SQL_2000.
        /// </summary>
        private static Versions HandleVer8(int Minor, int SP, out string ServerName)
        {
            if (Minor == 0)
            {
                // 2000
                if (SP >= 2039)
                {
                    ServerName = "Microsoft SQL Server 2000 SP4";
                    return Versions.SQL_2000_SP4;
                }
                else if (SP >= 760)
                {
                    ServerName = "Microsoft SQL Server 2000 SP3";
                    return Versions.SQL_2000_SP3;
                }
                else if (SP >= 532)
                {
                    ServerName = "Microsoft SQL Server 2000 SP2";
                    return Versions.SQL_2000_SP2;
                }
                else if (SP >= 384)
                {
                    ServerName = "Microsoft SQL Server 2000 SP1";
                    return Versions.SQL_2000_SP1;
                }
                else
                {
                    ServerName = "Microsoft SQL Server 2000";
                    return Versions.SQL_2000;
                }
            }
            else
            {
                ServerName = "Microsoft SQL Server 2000";
                return Versions.SQL_2000;
            }
        }

        /// <summary>
        /// Same descending build test as HandleVer8 for major 9 with minor 0; build 3042 gives SP2
        /// and builds below 2047 give the base release.
        /// </summary>
        static Versions HandleVer9(int Minor, int SP, out string ServerName)
        {
            if (Minor == 0)
            {
                if (SP >= 5000)
                {
                    ServerName = "Microsoft SQL Server 2005 SP4";
                    return Versions.SQL_2005_SP4;
                }
                else if (SP >= 4035)
                {
                    ServerName = "Microsoft SQL Server 2005 SP3";
                    return Versions.SQL_2005_SP3;
                }
                else if (SP >= 3042)
                {
                    ServerName = "Microsoft SQL Server 2005 SP2";
                    return Versions.SQL_2005_SP2;
                }
                else if (SP >= 2047)
                {
                    ServerName = "Microsoft SQL Server 2005 SP1";
                    return Versions.SQL_2005_SP1;
                }
                else
                {
                    ServerName = "Microsoft SQL Server 2005";
                    return Versions.SQL_2005;
                }
            }
            else
            {
                ServerName = "Microsoft SQL Server 2000";
                return Versions.SQL_2000;
            }
        }

        /// <summary>
        /// Minor 0 and minor 50 take separate threshold ladders, so "10.0.4000" gives SQL_2008_SP2
        /// while "10.50.4000" gives SQL_2008_R2_SP2; any other minor falls back to SQL_2008.
        /// </summary>
        static Versions HandleVer10(int Minor, int SP, out string ServerName)
        {
            if (Minor == 0)
            {
                // 2008
                if (SP >= 5500)
                {
                    ServerName = "Microsoft SQL Server 2008 SP3";
                    return Versions.SQL_2008_SP3;
                }
                else if (SP >= 4000)
                {
                    ServerName = "Microsoft SQL Server 2008 SP2";
                    return Versions.SQL_2008_SP2;
                }
                else if (SP >= 2531)
                {
                    ServerName = "Microsoft SQL Server 2008 SP1";
                    return Versions.SQL_2008_SP1;
                }
                else
                {
                    ServerName = "Microsoft SQL Server 2008";
                    return Versions.SQL_2008;
                }
            }
            else if (Minor == 50)
            {
                //2008 R2
                if (SP >= 4000)
                {
                    ServerName = "Microsoft SQL Server 2008 R2 SP2";
                    return Versions.SQL_2008_R2_SP2;
                }
                else if (SP >= 2500)
                {
                    ServerName = "Microsoft SQL Server 2008 R2 SP1";
                    return Versions.SQL_2008_R2_SP1;
                }
                else
                {
                    ServerName = "Microsoft SQL Server 2008 R2";
                    return Versions.SQL_2008_R2;
                }
            }
            else
            {
                ServerName = "Microsoft SQL Server 2008";
                return Versions.SQL_2008;
            }
        }

        /// <summary>
        /// Compares the major and minor parts as text rather than numbers, so "10.50.1600.1"
        /// matches case "10" and then "50", giving SQL_2008_R2, while a part such as "09" matches
        /// no case and yields SQL_Unknown. Unlike GetServerVersion, there is no try block here.
        /// </summary>
        public static Versions GetClientVersion(string strVersion, out string ClientName)
        {
            Versions version;
            string MajorVersion = string.Empty, MinorVersion = string.Empty;

            string[] sqlversion = strVersion.Split('.');

            if (sqlversion.Length >= 1)
            {
                MajorVersion = sqlversion[0];
                if (sqlversion.Length >= 2)
                    MinorVersion = sqlversion[1];
            }

            // An empty major part, as from an empty input string, reaches the else branch and
            // returns SQL_Unknown.
            if (!string.IsNullOrEmpty(MajorVersion))
            {
                switch (MajorVersion)
                {
                case "8":
                    version = Versions.SQL_2000;
                    ClientName = "Microsoft SQL Server Native Client 8";
                    break;
                case "9":
                    version = Versions.SQL_2005;
                    ClientName = "Microsoft SQL Server Native Client 9";
                    break;
                case "10":
                    version = Versions.SQL_2008;
                    ClientName = "Microsoft SQL Server Native Client 10";
                    // The R2 case changes only the enum value; ClientName stays "Microsoft SQL
                    // Server Native Client 10".
                    if (!string.IsNullOrEmpty(MinorVersion) && MinorVersion.Equals("50"))
                        version = Versions.SQL_2008_R2;
                    break;
                case "11":
                    version = Versions.SQL_2012;
                    ClientName = "Microsoft SQL Server Native Client 11";
                    break;
                default:
                    ClientName = "Unknown SQL Server Native Client";
                    version = Versions.SQL_Unknown;
                    break;
                }
            }
            else
            {
                ClientName = "Unknown SQL Server Native Client";
                return Versions.SQL_Unknown;
            }

            return version;
        }
    }

    /// <summary>
    /// One SQL Server instance as a product; its identity properties return fixed values and their
    /// setters discard what is assigned.
    /// </summary>
    public class MsftSQLI : ProductWrite
    {
        public const string ProductName = "MsftSQL_LT";
        public const string ProductShortName = "MsftSQL";

        public string InstanceName;
        public string InstanceID;
        /// <summary>
        /// Two- or three-digit code set by SetVerRegCode and used to build the Tools\ClientSetup
        /// key path.
        /// </summary>
        public string VersionRegCode;

        private bool IsWowNode; //some Product lookups will not work without this flag when called from the Init of Products 

        public override string Name
        {
            get { return ProductName; }
            set { }
        }

        public override string ShortName
        {
            get { return ProductShortName; }
            set { }
        }

        public override SdProdTbl.ProductType Type
        {
            get { return SdProdTbl.ProductType.Server; }
            set { }
        }

        public override bool IsDisplayed
        {
            get { return false; }
            set { }
        }

        public override List<string> ProductFileXml
        {
            get
            {
                List<string> files = new List<string>();
                files.Add("MsftSQL.xml");
                return files;
            }
        }

        public override Assembly Assembly
        {
            get { return Assembly.GetExecutingAssembly(); }
        }

        public override ObjectName Source
        {
            get { return new ObjectName(this); }
            set { }
        }

        /// <summary>
        /// Fields are assigned before InitProduct so they are already in place when it runs.
        /// </summary>
        public MsftSQLI(string ID, string name, bool isWowNode)
        {
            try
            {
                this.InstanceName = name;
                this.InstanceID = ID;
                this.IsWowNode = isWowNode;
            }
            catch { }
            InitProduct();
        }

        /// <summary>
        /// SetVerRegCode must come before SetClientToolsDir, which builds its key path from
        /// VersionRegCode; the folder steps run only when the instance is found installed.
        /// </summary>
        public override void FindProduct()
        {
            if (SetStatus() == SdProdTbl.ProductStatus.Installed)
            {
                SetVerRegCode();
                SetClientToolsDir();
                SetServerLogsDir();
                SetServerInstallDir();
            }
        }

        /// <summary>
        /// Reads the instance Setup key from the Wow6432Node or plain root as IsWowNode says. When
        /// the key exists, its Version, Edition and SQLPath values go into a new MsftSQLVC row
        /// whose id becomes VarClassUID. Any exception is logged and the instance counts as not
        /// installed.
        /// </summary>
        private SdProdTbl.ProductStatus SetStatus()
        {
            try
            {
                RegistryCollector collector = new RegistryCollector(Db);

                string keyPath;
                if (!IsWowNode) keyPath = string.Format("{0}\\{1}\\Setup", MsftSQLVar.Key.Base, InstanceID);
                else keyPath = string.Format("{0}\\{1}\\Setup", MsftSQLVar.Key.BaseWow, InstanceID);

                collector.CollectFullKeyContents(keyPath, SystemView.Source, true);
                StRegKey key = StRegKey.LookupByPath(Db, keyPath, SystemView.Source);

                if (key.Exists)
                {
                    Status = SdProdTbl.ProductStatus.Installed;
                    // The Version set here is what SetVerRegCode later switches on.
                    Version = key.GetValue("Version").Value;

                    string Edition = key.GetValue("Edition").Value;
                    string SQLPath = key.GetValue("SQLPath").Value;

                    MsftSQLVC msftSQL = new MsftSQLVC(Db, InstanceID, InstanceName, Edition, SQLPath, Version);
                    VarClassUID = msftSQL.RowId;
                }
                else
                {
                    Status = SdProdTbl.ProductStatus.NotInstalled;
                }
            }
            catch (Exception e)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Error, e.Message);
                Status = SdProdTbl.ProductStatus.NotInstalled;
            }

            return Status;
        }

        /// <summary>
        /// Switches on what TruncateAt returns for Version and '.'; "10" maps to "100", "11" to
        /// "110", and any unmatched text to "00".
        /// </summary>
        private void SetVerRegCode()
        {
            string truncated = Diag.Framework.SdString.TruncateAt(Version, '.');
            switch (truncated)
            {
            case "8":
                VersionRegCode = "80";
                break;
            case "9":
                VersionRegCode = "90";
                break;
            case "10":
                VersionRegCode = "100";
                break;
            case "11":
                VersionRegCode = "110";
                break;
            default:
                VersionRegCode = "00";
                break;
            }
        }

        /// <summary>
        /// Reads SQLPath under the Tools\ClientSetup key for VersionRegCode; on any failure
        /// actualPath stays empty and MapDir is still called with it. The mapped name ends with the
        /// instance name, so each instance gets its own entry.
        /// </summary>
        private void SetClientToolsDir()
        {
            string actualPath = "";
            try
            {
                string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server\" + VersionRegCode + @"\Tools\ClientSetup";
                DirectoryInfo dir = DirectoryInfo.LookupFromRegistryValue(Db, path, "SQLPath", SystemView.Target);
                actualPath = dir.NativePath;
            }
            catch (Exception)
            { }

            MapDir(SystemView.Target, actualPath, MsftSQLVar.Folder.ClientToolsDir + "." + InstanceName);
        }

        /// <summary>
        /// Two lookups: the value named by InstanceName under Instance Names\SQL gives a key name,
        /// and that key's CPE subkey supplies ErrorDumpDir. A failure in either leaves the path
        /// empty before MapDir.
        /// </summary>
        private void SetServerLogsDir()
        {
            string actualPath = "";
            try
            {
                RegistryCollector collector = new RegistryCollector(Db);
                long regKeyId = collector.CollectValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", this.InstanceName, SystemView.Target);
                StRegValue regKey = StRegValue.Lookup(Db, regKeyId);

                string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server\" + regKey.Value + @"\CPE";
                DirectoryInfo dir = DirectoryInfo.LookupFromRegistryValue(Db, path, "ErrorDumpDir", SystemView.Target);
                actualPath = dir.NativePath;
            }
            catch (Exception)
            { }
            MapDir(SystemView.Target, actualPath, MsftSQLVar.Folder.ServerLogsDir + "." + InstanceName);
        }

        /// <summary>
        /// SQLPath is read through the Source view but mapped on the Target view, like the other
        /// folders; a failed lookup maps an empty path.
        /// </summary>
        private void SetServerInstallDir()
        {
            string actualPath = string.Empty;
            // This key is built from the instance ID and the WOW flag, as in SetStatus.
            string path = string.Format("{0}\\{1}\\Setup", IsWowNode ? MsftSQLVar.Key.BaseWow : MsftSQLVar.Key.Base, InstanceID);
            try
            {
                DirectoryInfo dir = DirectoryInfo.LookupFromRegistryValue(Db, path, "SQLPath", SystemView.Source);
                actualPath = dir.NativePath;
            }
            catch { }

            MapDir(SystemView.Target, actualPath, MsftSQLVar.Folder.ServerInstallDir + "." + InstanceName);
        }
    }

    /// <summary>
    /// One native client product; RegPath and RegValue name the registry value whose presence marks
    /// the client as installed.
    /// </summary>
    public class MsftSQLNC : ProductWrite
    {
        public const string ProductName = "MsftSQLNC_LT";
        public const string ProductShortName = "MsftSQLNC";

        public string RegPath;
        public string RegValue;

        public override string Name
        {
            get { return ProductName; }
            set { }
        }

        public override string ShortName
        {
            get { return ProductShortName; }
            set { }
        }

        public override SdProdTbl.ProductType Type
        {
            get { return SdProdTbl.ProductType.Server; }
            set { }
        }

        public override bool IsDisplayed
        {
            get { return false; }
            set { }
        }

        public override List<string> ProductFileXml
        {
            get
            {
                List<string> files = new List<string>();
                files.Add("MsftSQLNC.xml");
                return files;
            }
        }

        public override Assembly Assembly
        {
            get { return Assembly.GetExecutingAssembly(); }
        }

        public override ObjectName Source
        {
            get { return new ObjectName(this); }
            set { }
        }

        public MsftSQLNC(string regPath, string regValue)
        {
            try
            {
                this.RegPath = regPath;
                this.RegValue = regValue;
            }
            catch { }
            InitProduct();
        }

        /// <summary>
        /// VarClassUID receives the RowId of a new MsftSQLNCVC, which keeps its default of 0 since
        /// that constructor writes no row.
        /// </summary>
        public override void FindProduct()
        {
            if (SetStatus() == SdProdTbl.ProductStatus.Installed)
            {
                MsftSQLNCVC Msft = new MsftSQLNCVC();
                VarClassUID = Msft.RowId;
            }
        }

        /// <summary>
        /// The value read becomes Version when present. An exception is swallowed and Status keeps
        /// whatever value it held before, which is then returned.
        /// </summary>
        private SdProdTbl.ProductStatus SetStatus()
        {
            try
            {
                RegistryCollector collector = new RegistryCollector(Db);
                long regId = collector.CollectValue(RegPath, RegValue, SystemView.Target);

                StRegValue value = StRegValue.Lookup(Db, regId);
                if (value.Exists)
                {
                    Status = SdProdTbl.ProductStatus.Installed;
                    Version = value.Value;
                }
                else
                {
                    Status = SdProdTbl.ProductStatus.NotInstalled;
                }
            }
            catch (Exception)
            { }
            return Status;
        }
    }

    /// <summary>
    /// Holds the instance details that MsftSQLI.SetStatus writes as an SdVarClass row.
    /// </summary>
    public class MsftSQLVC
    {
        public string InstanceID { get; set; }
        public string InstanceName { get; set; }
        public string SQLPath { get; set; }
        public string Edition { get; set; }
        public string Version { get; set; }
        public long RowId { get; set; }

        public MsftSQLVC()
        {
            InstanceName = string.Empty;
        }

        /// <summary>
        /// Writes itself as an SdVarClass row and keeps the row id; if writing throws, the error is
        /// dropped and RowId stays 0, which SetStatus then stores as VarClassUID.
        /// </summary>
        public MsftSQLVC(Db db, string ID, string name, string edition, string path, string version)
        {
            this.InstanceName = name;
            this.InstanceID = ID;
            this.Edition = edition;
            this.SQLPath = path;
            this.Version = version;
            try
            {
                SdVarClass row = new SdVarClass("MsftSQL.dll", this, new ObjectName(this));
                row.Write(db);
                this.RowId = row.RowId;
            }
            catch { }

        }
    }

    /// <summary>
    /// Native client details with BCP defaults of an empty path and not installed.
    /// </summary>
    public class MsftSQLNCVC
    {
        public string BCPPath { get; set; }
        public bool IsBCPInstalled { get; set; }
        public long RowId { get; set; }

        public MsftSQLNCVC()
        {
            BCPPath = string.Empty;
            IsBCPInstalled = false;
        }
    }

    /// <summary>
    /// Shared names: Folder entries are prefixes that MsftSQLI suffixes with "." and the instance
    /// name, and Key holds the plain and Wow6432Node roots of the SQL Server registry tree.
    /// </summary>
    public static class MsftSQLVar
    {
        public static class Folder
        {
            public const string ClientToolsDir = "MsftSQL.Folder.ClientToolsDir";
            public const string ServerLogsDir = "MsftSQL.Folder.ServerLogsDir";
            public const string ServerInstallDir = "MsftSQL.Folder.ServerInstallDir";
        }

        public static class Key
        {
            public const string Base = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL server";
            public const string BaseWow = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL server";
        }
    }
}
