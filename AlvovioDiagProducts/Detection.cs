/*
 * Detects the detection server by looking up the EvsalorMonitor service registration. For the
 * product it records a display-name variable, an install status, a mapped install directory and a
 * version. It also writes a summary document. FindProduct is the entry point: it writes the name
 * variables first, then runs SetStatus, then builds the summary from an embedded XAML resource.
 * SetStatus walks from the service's ImagePath to the executable. It checks that the executable
 * exists, then derives the install root by cutting the path at "\Protect". The version comes from
 * a Monitor.ver file under that root.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Products {
    /// <summary>
    /// Plug-in for the detection server. Found only through the EvsalorMonitor service
    /// registration; the name and short name below key every product variable it writes.
    /// </summary>
    public class Detection: ProductWrite, IPlugin
    {
        public const String ProductName = "Detection_LT";
        public const String ProductShortName = "Detection";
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
                // A new list is built on every read, so a caller that changes the returned list
                // does not change what later reads return.
                List<String> xmlFiles = new List<String>();
                xmlFiles.Add("Detection.xml");              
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
            InitProduct();
        }

        public override void FindProduct() 
        {  
            // The display name is written both as a product variable and as a DbVar owned by this
            // plug-in, and this happens before the status check. The name is therefore recorded
            // even when the server is not found.
            new SdProdVar(ShortName, ProductShortName, SdProdVarTbl.ValueType.Str, "Alvovio DLP Detection Server").Write(Db);
            DbVar.Set(Db, ProductShortName, "Alvovio DLP Detection Server", new ObjectName(this));
           
            Status = SetStatus();
            // The summary text is loaded from the XAML resource embedded in this assembly and
            // filed under the Detection short name.
            new FlowDoc("DetectionSummary", SdResource.GetString(Assembly.GetExecutingAssembly(), "Alvovio.Diag.Products.Scripts.INFO_Detection.xaml"), new ObjectName(), SdProd.ProductShortName.Detection.ToString()).Write(Db);
        }

        private SdProdTbl.ProductStatus SetStatus()
        {                       

            // NotFound is the starting value. Any exception thrown later in the block is
            // swallowed, so the status stays at whatever was last assigned.
            Status = SdProdTbl.ProductStatus.NotFound; //Default         
            try
            {
                // Assume that if EvsalorMonitor service is installed then this must be Detection Server. 
                // Get the path from EvsalorMonitor Service Key.
                StRegValue pathName = StRegValue.CollectValueOf(Db, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\EvsalorMonitor", "ImagePath", SystemView.Host32);
                if (!string.IsNullOrEmpty(pathName.Value))
                {
                    string execName = "EvsalorMonitor.exe";
                    int index = pathName.Value.IndexOf(execName);
                    // The test requires at least one character before the executable name, so an
                    // ImagePath that begins with the bare executable name is skipped and the
                    // product stays NotFound.
                    if (index > 0)
                    {
                        // Cuts everything after the executable name, dropping quotes' tail and
                        // service arguments. For example "C:\P\Protect\bin\EvsalorMonitor.exe -x"
                        // becomes "C:\P\Protect\bin\EvsalorMonitor.exe".
                        string path = pathName.Value.Remove(index + execName.Length);
                        
                        FileInfo exePath = FileInfo.CollectValue(this.Db, path, SystemView.Host32);
                        if(exePath != null && exePath.Exists)
                        {
                            // Installed is set before the directory is derived. If the path holds
                            // no "\Protect", IndexOf gives -1 and Remove throws. The catch below
                            // then leaves the status Installed, with no install path mapped and no
                            // version read.
                            Status = SdProdTbl.ProductStatus.Installed;
                            index = path.IndexOf(@"\Protect");
                            // For example "C:\P\Protect\bin\EvsalorMonitor.exe" gives pathDir
                            // "C:\P". That directory is mapped as Detection.InstallPath, and the
                            // version is read from "C:\P\Protect\Monitor.ver".
                            String pathDir = path.Remove(index);
                            base.MapDir(SystemView.Host64, pathDir, "Detection.InstallPath");
                            Version = Utils.GetVersionFromFile(pathDir + @"\Protect\Monitor.ver");
                        }
                    }
                }
            }
            catch (Exception) { }
            return Status;
        }
        protected override ICollection<SdProdVersion>  RecognizedVersions
        {
            get
            {
                // Recognized versions are looked up by both the short name and the product name
                // key.
                return Utils.GetRecognizedVersions(ProductShortName, ProductName);
            }
        }

    }
}
