/*
 * Detects the endpoint agent through the EDPA service registration and records its status, install
 * directory, version and a summary document. Init runs the product setup and then writes help
 * links into a separately opened database. FindProduct writes the display name, calls SetStatus,
 * then writes the summary built from an embedded XAML resource. SetStatus resolves the service's
 * ImagePath straight to a file, and maps that file's parent folder as EDPA.InstallPath.
 * RptEDPAStatus later reads that mapping to find the agent log.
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
    public class EDPA: ProductWrite, IPlugin
    {
        public const String ProductName = "EDPA_LT";
        public const String ProductShortName = "EDPA";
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
                xmlFiles.Add("EDPA.xml");              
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
            try
            {
                // A separate database is opened here rather than the plug-in's Db, and the using
                // block disposes it once both links are written.
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName())) {
                    // Both help links, the one at the start of the tests and the final-text one,
                    // point to the same "DataLossPrev_LT" key and "DLP.0" target.
                    new SymHelpLink(SymHelpLink.Key.BeginTests, "DataLossPrev_LT", "DLP.0").Write(db);
                    new SymHelpLink(SymHelpLink.Key.FinalText, "DataLossPrev_LT", "DLP.0").Write(db);
                }
            }
            catch (Exception e)
            {
                // A failure while writing the links is reported to the user in a message box with
                // its message and stack trace, and Init still returns normally.
                MessageBox.Show("Exception: " + e.Message + e.StackTrace);
            }
        }

        public override void FindProduct() 
        {
            // The name variables are written before SetStatus runs, so they exist even when the
            // agent is not installed.
            new SdProdVar(ShortName, ProductShortName, SdProdVarTbl.ValueType.Str, "Alvovio DLP Endpoint Agent").Write(Db);
            DbVar.Set(Db, ProductShortName, "Alvovio DLP Endpoint Agent", new ObjectName(this));
           
            Status = SetStatus();
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            var file = thisExe.GetManifestResourceNames();
            var stream = thisExe.GetManifestResourceStream("Alvovio.Diag.Products.Scripts.INFO_EDPA.xaml");
            new FlowDoc("EDPASummary", SdResource.GetString(Assembly.GetExecutingAssembly(), "Alvovio.Diag.Products.Scripts.INFO_EDPA.xaml"), new ObjectName(), SdProd.ProductShortName.EDPA.ToString()).Write(Db);
        }

        private SdProdTbl.ProductStatus SetStatus()
        {
                       

            Status = SdProdTbl.ProductStatus.NotFound; //Default
         
            try
            {
                // The ImagePath value is resolved directly to a file entry. A missing service or a
                // file that does not exist both leave the status NotFound.
                FileInfo pathName = FileInfo.LookupFromRegistryValue(Db, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\EDPA", "ImagePath", SystemView.Host32);
                if (pathName != null && pathName.Exists)
                {                    
                    Status = SdProdTbl.ProductStatus.Installed;
                    // The executable's parent folder becomes EDPA.InstallPath. The status report
                    // appends "\edpa0.log" to that folder to find the agent log.
                    string path = pathName.Parent.NativePath;
                    base.MapDir(SystemView.Host32, path, "EDPA.InstallPath");
                    // The version is taken from the product version stored in the executable's
                    // version resource, not from a separate version file.
                    Version = pathName.Version.ProductVersion;
                }
            }
            catch (Exception) { }
            return Status;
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
