/*
 * Detects the Enforce server and its local Oracle database, and publishes database connection
 * details as product variables. FindProduct writes the display name, then SetStatus checks the
 * EvsalorManager and OracleServicePROTECT services. SetStatus maps the install root and the
 * database home, and records Enforce.DBPresent. AfterFindProduct then reads that install path or
 * flag. It parses the Oracle connection alias from Jdbc.properties into host, port and name
 * variables, or writes a default alias. When either branch succeeds it hooks the scan UI event.
 * DLP_DisplayUiExt loads a password extension when a quick or full scan is chosen. The password
 * itself lives in the application variable list under "Enforce.Password".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Products
{
    public class Enforce: ProductWrite, IPlugin
    {
        public const String ProductName = "Enforce_LT";
        public const String ProductShortName = "Enforce";
        public override String  Name
        {
            get { return ProductName; }
            set {}
        }
        public override String ShortName
        {
            get { return ProductShortName; }
            set {}
        }
        public override SdProdTbl.ProductType Type
        {
            set { }
            get { return SdProdTbl.ProductType.Prod; }
        }
        public override Boolean IsDisplayed {
            get { return true; }
            set { }
        }
        public override List<String> ProductFileXml
        {
            get
            {
                List<String> xmlFiles = new List<String>();
                xmlFiles.Add("Enforce.xml");              
                return xmlFiles;
            }
        }
        public override Assembly Assembly
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly(); }
        }
        public override ObjectName Source {
          get { return new ObjectName(this); }
          set { }
        }
        public void Init(ObjectName source) {
            // The UI event handler is attached before InitProduct runs. AfterFindProduct may
            // attach it again, and the bPasswordUIAdded flag makes every call after the first load
            // do nothing.
            AppUi.Current.DisplayUiExt += new AppUi.DisplayUiExtEventHandler(DLP_DisplayUiExt);
            InitProduct();
        }

        private bool bPasswordUIAdded = false;
        /// <summary>
        /// Loads the password extension for quick or full scans. The flag is set once a quick or
        /// full scan was checked, even when the runtime is not Dot_NET_1, so later calls do nothing.
        /// </summary>
        private void DLP_DisplayUiExt(AppUi.DotNet dotNet, UiProductScans uiProductScan)
        {
            if (bPasswordUIAdded)
                return;
            if (uiProductScan.Checked.Contains(SdProdScanTbl.CategoryType.Quick)
                || uiProductScan.Checked.Contains(SdProdScanTbl.CategoryType.Full))
            {
                switch (dotNet)
                {
                    case AppUi.DotNet.Dot_NET_1:
                        {
                            // The extension type is loaded from this assembly's file on disk, and
                            // this plug-in and the chosen scans are passed to it.
                            ScanUiExt.Load(Assembly.Location, typeof(DLPPasswordUiExt).FullName, this, uiProductScan);                            
                        }
                        break;
                    default:
                                      
                        break;
                }
                bPasswordUIAdded = true;
            }       
        }
        /// <summary>
        /// Enforce database password given in the password extension. It is kept in the
        /// application variable list, where Utils.GetOraDb reads it.
        /// </summary>
        public String Password
        {
            // The getter returns null until a value has been added under "Enforce.Password".
            get { return App.Current.VarList.Get<String>("Enforce.Password", null); }
            set { App.Current.VarList.Add("Enforce.Password", value); }
        }

        public override void FindProduct() 
        {     
            // The name variables are written first, so they are present even when neither service
            // is found.
            new SdProdVar(ShortName, ProductShortName, SdProdVarTbl.ValueType.Str, "Alvovio DLP Enforce Server").Write(Db);
            DbVar.Set(Db, ProductShortName, "Alvovio DLP Enforce Server", new ObjectName(this));
           
            Status = SetStatus();
            new FlowDoc("EnforceSummary", SdResource.GetString(Assembly.GetExecutingAssembly(), "Alvovio.Diag.Products.Scripts.INFO_Enforce.xaml"), new ObjectName(), SdProd.ProductShortName.Enforce.ToString()).Write(Db);
        }

        private SdProdTbl.ProductStatus SetStatus()
        {
            // Both results are kept in locals and acted on after the try block. An exception in
            // the Oracle check therefore still lets a successful Manager check mark the product
            // Installed.
            Boolean found = false;
            Boolean dbFound = false;

            Status = SdProdTbl.ProductStatus.NotFound; //Default
         
            try
            {
                // Assume that if EvsalorManager service is installed then this must be Enforce Server. 
                // Get the path from EvsalorManager Service Key.
                StRegValue pathName = StRegValue.CollectValueOf(Db, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\EvsalorManager", "ImagePath", SystemView.Host32);
                if (!string.IsNullOrEmpty(pathName.Value))
                {
                    string execName = "EvsalorManager.exe";
                    int index = pathName.Value.IndexOf(execName);
                    if (index > 0)
                    {
                        // Everything after the executable name is cut off.
                        // "C:\P\Protect\bin\EvsalorManager.exe -s" becomes
                        // "C:\P\Protect\bin\EvsalorManager.exe", and the root "C:\P" is then
                        // mapped as Enforce.InstallPath.
                        string path = pathName.Value.Remove(index + execName.Length);
                        FileInfo exePath = FileInfo.CollectValue(this.Db, path, SystemView.Host32);
                        if (exePath != null && exePath.Exists)
                        {
                            found = true;
                            // If the path has no "\Protect", IndexOf gives -1 and Remove throws.
                            // found is already true, so the product is still Installed, but the
                            // Oracle check below is skipped and DBPresent ends up "false".
                            index = path.IndexOf(@"\Protect");
                            String pathDir = path.Remove(index);
                            base.MapDir(SystemView.Host64, pathDir, "Enforce.InstallPath");
                            this.Version = Utils.GetVersionFromFile(pathDir + @"\Protect\Manager.ver");
                        }
                    }
                }
                StRegValue oracleDBPathName = StRegValue.CollectValueOf(Db, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\OracleServicePROTECT", "ImagePath", SystemView.Host32);
                if (!string.IsNullOrEmpty(oracleDBPathName.Value))
                {
                    string execName = "ORACLE.EXE";
                    int index = oracleDBPathName.Value.IndexOf(execName);
                    if (index > 0)
                    {
                        // The database counts as present as soon as "ORACLE.EXE" appears after the
                        // first character of ImagePath, before the file's existence is checked.
                        dbFound = true;
                        string path = oracleDBPathName.Value.Remove(index + execName.Length);
                        FileInfo exePath = FileInfo.CollectValue(this.Db, path, SystemView.Host32);
                        if (exePath != null && exePath.Exists)
                        {
                            index = path.IndexOf(@"\bin");
                            // The cut is made on the full ImagePath using an index found in the
                            // shortened path. This works because the shortened path is a prefix of
                            // ImagePath. For example "C:\ora\db\bin\ORACLE.EXE PROTECT" gives
                            // "C:\ora\db" as Enforce.DBHome.
                            String pathDir = oracleDBPathName.Value.Remove(index);
                            base.MapDir(SystemView.Host64, pathDir, "Enforce.DBHome");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            if (found)
            {
                    Status = SdProdTbl.ProductStatus.Installed;
            }

            // Enforce.DBPresent is always written as the text "true" or "false". AfterFindProduct
            // parses it with bool.Parse.
            if (dbFound)
            {
                new SdProdVar(ShortName, "Enforce.DBPresent", SdProdVarTbl.ValueType.Str, "true").Write(Db);
            }
            else
            {
                new SdProdVar(ShortName, "Enforce.DBPresent", SdProdVarTbl.ValueType.Str, "false").Write(Db);
            }
            return Status;
        }

        public override void AfterFindProduct()
        {
            // Fetch Database Connection String & Parse It.
            try
            {
                // This reads the mapping SetStatus made, so it stays empty when the Manager
                // service was not found or its path had no "\Protect".
                string installPath = FsRegMap.GetPath(Db, "Enforce.InstallPath");
                if (!string.IsNullOrEmpty(installPath))
                {
                    // Format of connection string: jdbc:oracle:thin:@(description=(address=(host=127.0.0.1)(protocol=tcp)(port=1521))(connect_data=(sid=protect)))
                    string propFile = System.IO.Path.Combine(installPath, @"protect\config\Jdbc.properties");
                    if (System.IO.File.Exists(propFile))
                    {
                        // Create Vars for Alias, Host, Port, Name, User. Call the function to parse the connection string. aliasName is the variable should contain the Connection String. 

                        string aliasName = ConfigFileInfo.LookupProperty(propFile, "jdbc.dbalias.oracle-thin");
                        // The JDBC URL form "jdbc:oracle:thin:@(description=...)" leaves a leading
                        // "@" in the alias. It is removed so the stored alias starts at the
                        // opening parenthesis.
                        if (aliasName.StartsWith("@"))
                        {
                            aliasName = aliasName.Remove(0, 1);
                        }
                        new SdProdVar(ShortName, "Enforce.DBAlias", SdProdVarTbl.ValueType.Str, aliasName).Write(Db);
                        // Host, port and name variables are only produced in this branch. The
                        // default-alias branch below stores the alias alone.
                        AddDbVars(aliasName);

                        string dbUser = ConfigFileInfo.LookupProperty(propFile, "jdbc.username.oracle-thin");
                        new SdProdVar(ShortName, "Enforce.DBUser", SdProdVarTbl.ValueType.Str, dbUser).Write(Db);

                        // The handler is attached only when Jdbc.properties exists. Without the
                        // file, no connection details are written and the password UI is not
                        // hooked from here.
                        AppUi.Current.DisplayUiExt += new AppUi.DisplayUiExtEventHandler(DLP_DisplayUiExt);
                    }
                }
                else
                {
                    // This relies on SetStatus having already written Enforce.DBPresent. Any value
                    // other than "true" or "false" makes bool.Parse throw, which the catch
                    // swallows.
                    string presence = SdProdVar.Get<string>(Db, "Enforce.DBPresent", ShortName);
                    if (!string.IsNullOrEmpty(presence) && bool.Parse(presence))
                    {
                        // Put defaults
                        string aliasName = "(description=(address=(host=127.0.0.1)(protocol=tcp)(port=1521))(connect_data=(sid=protect)))";
                        new SdProdVar(ShortName, "Enforce.DBAlias", SdProdVarTbl.ValueType.Str, aliasName).Write(Db);

                        AppUi.Current.DisplayUiExt += new AppUi.DisplayUiExtEventHandler(DLP_DisplayUiExt);
                    }
                }
            }
            catch (Exception) { }
            // The base step runs whether or not parsing succeeded, because every exception above
            // is swallowed first.
            base.AfterFindProduct();
        }
       
        private void AddDbVars(String dbAlias)
        {
            String[] splitArray1, splitArray2; 
            try
            {
                // (Ex.:  (description=(address=(host=127.0.0.1)(protocol=tcp)(port=1521))(connect_data=(sid=protect))) )
                String strAliasName= dbAlias;
                splitArray1 = strAliasName.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String str in splitArray1)
                {
                    if (str.Contains("="))
                    {
                        splitArray2 = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        switch (splitArray2[0])
                        {
                            case "host":
                                new SdProdVar(ShortName, "DBHost", SdProdVarTbl.ValueType.Str, splitArray2[1]).Write(Db);
                                continue;
                            case "port":
                                new SdProdVar(ShortName, "DBPort", SdProdVarTbl.ValueType.Str, splitArray2[1]).Write(Db);
                                continue;
                            case "sid":
                                // The SID is stored as DBName. These three variables use plain
                                // names without the "Enforce." prefix.
                                new SdProdVar(ShortName, "DBName", SdProdVarTbl.ValueType.Str, splitArray2[1]).Write(Db);
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }
            catch (Exception) {}
        }

        protected override ICollection<SdProdVersion>  RecognizedVersions
        {
            get
            {
                return Utils.GetRecognizedVersions(ProductShortName, ProductName);
            }
        }
    }
}
