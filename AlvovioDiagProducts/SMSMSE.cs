using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Reflection;
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
	/// <summary>
	/// Product plug-in that detects the service, records its version and install folders, and
	/// writes the summary flow document.
	/// </summary>
	public class SMSMSE : ProductWrite, IPlugin
	{
		#region IPlugin Members

        /// <summary>
        /// ProductName is the value used as the key for help links and recognized versions;
        /// ProductShortName is the tag used for variables and settings.
        /// </summary>
        public const string ProductName = "SMSMSE_LT";
        public const string ProductShortName = "SMSMSE";

		/// <summary>
		/// This is the name of the product
		/// </summary>
		public override string Name
		{
			get
			{
				return ProductName;
			}
            // The setter is empty, so the name stays fixed whatever is assigned.
            set { }
		}

        /// <summary>
        /// This is the short name or tag of the product.
        /// </summary>
        public override string ShortName
		{
			get
			{
				return ProductShortName;
			}
            set { }
		}

		/// <summary>
		/// This is the product type of the product
		/// </summary>
		public override SdProdTbl.ProductType Type
		{
			get
			{
				return SdProdTbl.ProductType.Server;
			}
            set { }
		}
	
		/// <summary>
		/// This is the value to display in the riview of the
		/// product.
		/// </summary>
		public override bool IsDisplayed
		{
			get
			{
				return true;
			}
            set { }
		}

		/// <summary>
		/// These are the product xml files. They will automatically be 
		/// included in the datapouch for upload
		/// </summary>
		public override List<string> ProductFileXml
		{
			get
			{
				List<string> filelist = new List<string>();
				filelist.Add("SMSMSE.xml");
				return filelist;			
			}
		}

		/// <summary>
		/// This is the assembly of the module with the 
		/// product code.
		/// </summary>
		public override Assembly Assembly
		{
			get
			{
				// the assembly that provides file resources
				return Assembly.GetExecutingAssembly();
			}
		}		
		
		public override ObjectName Source
		{
			get
			{
				//return the name of the source dll
				return new ObjectName(this);
			}
            set { }
		}

		/// <summary>
		/// The help-link registration failures are swallowed so that plug-in initialisation never
		/// fails because of them.
		/// </summary>
		public void Init(ObjectName source)
		{   
			base.InitProduct();

            //register causes
            try
            {
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
                {
                    new SymHelpLink(SymHelpLink.Key.ProductStatus,
                        SMSMSE.ProductName,
                        "SMSMSE.0").Write(db);
                    new SymHelpLink(SymHelpLink.Key.ObiDwnGuid,
                        SMSMSE.ProductName,
                        "SMSMSE.0").Write(db);
                }
            }
            catch
            {
            }
		}

        /// <summary>
        ///    This function determines presence of SMSMSE on
        /// the target computer. Normally, the function will set
        /// the protected Status and Version properties and call 
        /// a MapDir for each entry in the product file Dir element 
        /// whose tag matches the ShortName property of the product.
        /// Failure should be indicated by returning SdProdTbl.ProductStatus.NotFound.
        /// This program keeps track of the InPath version versus the CMF version 
        /// just in case the user manually copies new files to 
        /// Program Files\SMSMSE (a Cmaf directory)
        /// </summary>
		public override void FindProduct()
		{
            new SdProdVar(ShortName, ShortName, SdProdVarTbl.ValueType.Text, "Alvovio Mail Security for Microsoft Exchange").Write(Db);

            DbVar.Set(Db, ShortName, "Alvovio Mail Security for Microsoft Exchange", new ObjectName(this));

            // The folder methods depend on Version, which SetStatus sets only when the product is
            // found; they are called only in that case.
            if (SetStatus() == SdProdTbl.ProductStatus.Found)
            {
                WriteServerDir();
                WriteCmfDir();
            }

            //Write flowdoc
            new FlowDoc("SMSMSESummary",
                SdResource.GetString(Assembly.GetExecutingAssembly(), "Alvovio.Diag.Products.Scripts.INFO_SMSMSE.xaml"),
                new ObjectName(),
                SdProd.ProductShortName.SMSMSE.ToString()
            ).Write(Db);
		}
		#endregion

        /// <summary>
        ///    This function finds the SMSMSE product install, sets the protected Status and Version, and returns 
        /// the Status.
        /// </summary>
        /// <returns> Returns the value of the product Status property
        /// </returns>
        private SdProdTbl.ProductStatus SetStatus()
        {
            //mark product as not found. It will be overwritten if found
            Status = SdProdTbl.ProductStatus.NotFound;
            // Any failure in the lookup leaves the status as NotFound instead of throwing.
            try
            {
                FileInfo smsmsePath = FileInfo.LookupFromRegistryValue(Db,
                        @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\SMSMSE", "ImagePath",
                        SystemView.Native);
                if (smsmsePath.IsPresent())
                {
                    Status = SdProdTbl.ProductStatus.Found;
                    // WriteServerDir and WriteCmfDir read this value, so it must be at least three
                    // characters long.
                    Version = smsmsePath.Version.Version;
                }
            }
            catch (Exception) { }

            return Status;
        }

        /// <summary>
        /// Get and Map the Folder.Install directory for the inpath version
        /// of the product. This is an optional directory
        /// </summary>
        private void WriteServerDir()
        {
            // Get major minor version
            string majorMinorVer = Version.Substring(0, 3);

            new SdProdVar(ShortName, 
                          ShortName + ".InPathVersion",
                          SdProdVarTbl.ValueType.Text,
                          majorMinorVer).Write(Db);

            string installPath = "";
            //Retrieve it
            try
            {
                // The value name is the short name followed by major.minor, for example
                // "SMSMSE6.5".
                DirectoryInfo installDir = DirectoryInfo.LookupFromRegistryValue(Db,
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps",
                     ProductShortName+majorMinorVer, SystemView.NativeX86);
                installPath = installDir.NativePath;
            }
            catch (Exception)
            {
            }

            // Map it
            MapDir(SystemView.NativeX86, installPath, "SMSMSE.Folder.Install");
        }

        /// <summary>
        /// Map the Folder.Cmaf directory for the CMaF version
        /// of the product. This is an optional directory
        /// </summary>
        private void WriteCmfDir()
        {
            string cmafKey;
            // NOTE: Version is a protected property 
            // that is set in the SetStatus method
            if (Version.StartsWith("6.5") == true)
            {
                cmafKey = @"2.1";
            }
            else
            {
                cmafKey = @"2.0";
            }

            // The chosen key path is recorded even if the later directory lookup fails.
            new SdProdVar(ShortName, 
                          ShortName + ".CMaF.RegKey",
                          SdProdVarTbl.ValueType.Text,
                          @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Cmaf\" + cmafKey).Write(Db);

            string installPath = "";
            //Retrieve it
            try
            {
                DirectoryInfo installDir = DirectoryInfo.LookupFromRegistryValue(Db,
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Cmaf\" + cmafKey,
                     "InstallDir", SystemView.NativeX86);
                installPath = installDir.NativePath;
            }
            catch (Exception)
            {
            }

            // Map it
            MapDir(SystemView.NativeX86, installPath, "SMSMSE.Folder.Cmaf");
        }
        /// <summary>
        /// Define the versions
        /// </summary>

        protected override ICollection<SdProdVersion> RecognizedVersions
        {
            get
            {
                List<SdProdVersion> Versions = new List<SdProdVersion>();

                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName, 
                                                "6.5.7.279", 
                                                SMSMSE.ProductName, 
                                                SdProdVersionTbl.VersionStatus.Supported));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.5.6.0",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Yellow60));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.5.5.255",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Yellow60));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.5.1.0",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Yellow60));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.5.0.57",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Yellow60));

                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.10.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.9.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.8.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.7.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.6.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.5.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.3.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.2.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.1.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "6.0.0.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));

                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "5.0.x.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Green));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                                "4.6.x.x",
                                                SMSMSE.ProductName,
                                                SdProdVersionTbl.VersionStatus.Red));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                        "4.5.x.x",
                                        SMSMSE.ProductName,
                                        SdProdVersionTbl.VersionStatus.Red));
                Versions.Add(new SdProdVersion(SMSMSE.ProductShortName,
                                        "4.0.x.x",
                                        SMSMSE.ProductName,
                                        SdProdVersionTbl.VersionStatus.Red));

                return (Versions);
            }
        }
	}
}
