/*
 * Describes a hidden security product to the host framework and, when FindProduct runs, records a
 * set of shared and vendor folder paths. The overridden properties return fixed values, and their
 * setters discard any assignment. WriteDirs reads Windows folder locations from the OS variable
 * table for the normal system view. It then builds subfolders with Path.Combine and passes each
 * path, with a dotted key, to MapDir.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml.XPath;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;


namespace Alvovio.Diag.Products
{
	/// <summary>
    /// Alvovio Shared (NAV Based Products) on LiveTune.
	/// </summary>	
	public class Syvenor : ProductWrite, IPlugin
	{
        public const string ProductName = "SYVENOR_LT";
        public const string ProductShortName = "SYVENOR";

        /// <summary>
        /// The setter is empty, so assigning Name has no effect; the same holds for ShortName,
        /// Type, IsDisplayed and Source.
        /// </summary>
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
            get { return SdProdTbl.ProductType.Security; }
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
                // A new one-item list is built on every get, so a caller may change it without
                // affecting later calls.
                List<string> productFileXmlList = new List<string>();
                productFileXmlList.Add("Syvenor.xml");

                return productFileXmlList;
            }
        }        

        public override Assembly Assembly
        {
            // Returns the assembly that holds this getter's code.
            get { return Assembly.GetExecutingAssembly(); }
        }

        public override ObjectName Source
        {
            get { return new ObjectName(this); }
            set { }
        }

        /// <summary>
        /// The source argument is ignored; initialization goes through InitProduct.
        /// </summary>
        public void Init(ObjectName source)
        {
            InitProduct();
        }

        public override void FindProduct()
        {
            //All-rules determination
            WriteDirs();
        }

        /// <summary>
        /// This method marks the product as installed and sets its version.
        /// </summary>
        /// <returns>Product status.</returns>
        private SdProdTbl.ProductStatus SetStatus()
        {
            // Assigns Installed and a fixed version string to the base properties, then returns
            // the status just set.
            Status = SdProdTbl.ProductStatus.Installed;

            Version = "12.1"; 

            return Status;
        }       

        /// <summary>
        /// This method will set the Common folder path for Alvovio Shared applications.
        /// </summary>
        private void WriteDirs()
        {
            SystemView systemView = SystemView.Normal;
            SystemView system = SdSystem.GetView(Db, systemView);

            // The Licenses, Definitions and SPManifests paths are built from symSharedDir, so they
            // must follow it, and each of their keys extends its key by one segment.
            string commonPf = GetWinFolder(system, "CommonProgramFiles");
            string symSharedDir = Path.Combine(commonPf, "Alvovio Shared");
            MapDir(system, symSharedDir, "ProgramFiles.CommonFiles.AlvovioShared");

            string licenseDir = Path.Combine(symSharedDir, "Licenses");
            MapDir(system, licenseDir, "ProgramFiles.CommonFiles.AlvovioShared.Licenses");


            string definitionDir = Path.Combine(symSharedDir, "Definitions");
            MapDir(system, definitionDir, "ProgramFiles.CommonFiles.AlvovioShared.Definitions");

            string spManifestDir = Path.Combine(symSharedDir, "SPManifests");
            MapDir(system, spManifestDir, "ProgramFiles.CommonFiles.AlvovioShared.SPManifests");


            string pf = GetWinFolder(system, "ProgramFiles");
            string alvovioDir = Path.Combine(pf, "Alvovio");
            MapDir(system, alvovioDir, "ProgramFiles.Alvovio");

            // The x86 mapping is made only when the lookup gives a non-empty path; GetWinFolder
            // also yields an empty string when the lookup throws a DbException.
            string pf_x86 = GetWinFolder(system, "ProgramFilesX86");
            if (!String.IsNullOrEmpty(pf_x86))
            {
                string alvovioDir_x86 = Path.Combine(pf_x86, "Alvovio");
                MapDir(system, alvovioDir_x86, "ProgramFiles_x86.Alvovio");
            }


            string dataPath = GetWinFolder(system, "CommonApplicationData");
            string symAppData = Path.Combine(dataPath, "Alvovio");
            MapDir(system, symAppData, "AppData.Alvovio");

            string symAppDataShared = Path.Combine(dataPath, "Alvovio Shared");
            MapDir(system, symAppDataShared, "AppData.AlvovioShared");
        }

        private string GetWinFolder(SystemView view, string folderName)
        {
            // A DbException is swallowed and the empty fallback is returned; other exceptions
            // propagate.
            try
            {
                return OsVarTbl.Get<string>(Db, OsVarTbl.VarType.Folder, folderName, view);
            }
            catch (DbException)
            {
            }
            return "";
        }
    }
}
