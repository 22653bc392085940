/*
 * Detects one server product for a diagnostics framework and records where it is installed.
 * FindProduct reads a service's ImagePath from the registry; if that file exists, it marks the
 * product Installed and takes its file version. GetExchangeType turns that version into an
 * ExchangeVersionType, which decides which registry value holds the install folder. The folder is
 * mapped under Var.Folder.Install, and AfterFindProduct then reads that mapping back to map the
 * VSAPI log folder. AfterFindProduct therefore depends on FindProduct having run first.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class MsftExchange : ProductWrite, IPlugin
    {
        #region public constants
        public const String ProductName = "MsftExchange_LT";
        public const String ProductShortName = "MsftExchange";
        #endregion  

        #region overrided methods
        /// <summary>
        /// The setter discards any value, so the name always stays ProductName; ShortName, Type,
        /// IsDisplayed and Source work the same way.
        /// </summary>
        public override String Name
        {
            set
            {
            }
            get
            {
                return ProductName;
            }
        }

        public override String ShortName
        {
            set
            {
            }
            get
            {
                return ProductShortName;
            }
        }

        public override SdProdTbl.ProductType Type
        {
            set
            {
            }
            get
            {
                return SdProdTbl.ProductType.Standard;
            }
        }

        public override bool IsDisplayed
        {
            set
            {
            }
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a new one-item list on every get, so callers can change the returned list without
        /// affecting later calls.
        /// </summary>
        public override List<String> ProductFileXml
        {
            get
            {
                List<String> productFiles = new List<string>();
                productFiles.Add("MsftExchange.xml");
                return productFiles;
            }         
        }

        public override Assembly Assembly
        {
            get
            {
                return Assembly.GetExecutingAssembly();
            }
        }

        public override ObjectName Source
        {
            set
            {
            }
            get
            {
                // Creates a new ObjectName on each read rather than keeping one instance.
                return new ObjectName(this);
            }
        }

        /// <summary>
        /// The source argument is not used; initialisation depends only on InitProduct.
        /// </summary>
        public void Init(ObjectName source)
        {
            InitProduct();
        }

        public override void FindProduct()
        {
            try
            {
                // The file named by the service's ImagePath value is the evidence that the product
                // is installed.
                FileInfo targetInfo = FileInfo.LookupFromRegistryValue(Db,"hklm\\System\\CurrentControlSet\\Services\\MSExchangeIS", "ImagePath", SystemView.FileSystem);
                if(FsObject.IsPresent(targetInfo))
                {
                    // Status and Version are set before the folder lookup, so a failure in the
                    // inner try still leaves the product reported as Installed.
                    this.Status = SdProdTbl.ProductStatus.Installed;
                    FileVersion ver = targetInfo.Version;
                    this.Version = ver.Version;

                    ExchangeVersionType exchangeType = GetExchangeType(Version);
                    try
                    {
                        // set install folder path
                        DirectoryInfo dirInfo = null;

                        // For 2010 the path pointing to "...\Microsoft\Exchange Server" is stored in Setup\MsiInstallPath.
                        // Interestingly such a value is not found for Exchange 2003 and 2007, so we still need
                        // to tap into the Setup\Services value for Exchange 2003 and 2007.
                        if (exchangeType == ExchangeVersionType.Exchange2003 || exchangeType == ExchangeVersionType.Exchange2007)
                        {
                            dirInfo = DirectoryInfo.LookupFromRegistryValue(Db, @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Exchange\Setup","Services", SystemView.FileSystem);
                        }
                        else
                        {
                            dirInfo = DirectoryInfo.LookupFromRegistryValue(Db, @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v" + Version.Substring(0, 2) + @"\Setup","MsiInstallPath", SystemView.FileSystem);
                        }

                        if (FsObject.IsPresent(dirInfo))
                        {
                            // Stores the directory under the Var.Folder.Install key, which
                            // AfterFindProduct later reads back through FsRegMap.GetPath.
                            MapDir(SystemView.WinView, dirInfo.NativePath, Var.Folder.Install);
                        }
                    }
                    catch (System.Exception)
                    { }
                }
            }
            catch (System.Exception)
            {}
        }

        /// <summary>
        /// Uses the version stored for ProductShortName, so it reflects a FindProduct run whose
        /// result has already been saved in db.
        /// </summary>
        public static ExchangeVersionType GetExchangeType(Db db)
        {
            String version = SdProd.GetVersion(db, ProductShortName);
            return GetExchangeType(version);
        }

        /// <summary>
        /// Returns Unknown for a null or empty version or an unrecognised major number. A
        /// non-numeric major or minor part makes Convert.ToInt32 throw instead of returning a
        /// value.
        /// </summary>
        public static ExchangeVersionType GetExchangeType(String version)
        {
            if (!String.IsNullOrEmpty(version))
            {
                ExchangeVersionType exchangeType = ExchangeVersionType.Unknown;
                // For example, "6.5.7638.1" splits into {"6","5","7638","1"}, giving major 6 and
                // minor 5, which maps to Exchange2003.
                String[] ver = version.Split(new char[] { '.' });
                if (ver.Length > 0)
                {
                    int verMajor = Convert.ToInt32(ver[0]);
                    switch (verMajor)
                    {
                        case (6):
                        {
                            // Check the minor version to determine if this is Exchange 2003
                            if ((ver.Length > 1) && Convert.ToInt32(ver[1]) == 5)
                            {
                                exchangeType = ExchangeVersionType.Exchange2003;
                            }
                            break;
                        }
                        case (8):
                        {
                            exchangeType = ExchangeVersionType.Exchange2007;
                            break;
                        }
                        case (14):
                        {
                            exchangeType = ExchangeVersionType.Exchange2010;
                            break;
                        }
                        default:
                            break;
                    }

                    return exchangeType;
                }               
            }
            return ExchangeVersionType.Unknown;
        }

        public enum ExchangeVersionType
        {
            Unknown,
            Exchange2003,
            Exchange2007,
            Exchange2010
        }

        public override void AfterFindProduct()
        {
           
            // The base work runs first, and the status check below then relies on what FindProduct
            // set.
            base.AfterFindProduct();

            if (this.Status == SdProdTbl.ProductStatus.Installed)
            {
                // set VSAPI log location folder path
                ExchangeVersionType exchangeType = GetExchangeType(Version);
                // Reads back the install folder that FindProduct mapped.
                String dirInstallPath = Tables.FsRegMap.GetPath(Db, Var.Folder.Install);

                if (exchangeType == ExchangeVersionType.Exchange2010)
                {
                    // For example, an install path of C:\X gives C:\X\Mailbox\MDBTEMP.
                    MapDir(SystemView.FileSystem, dirInstallPath + "\\Mailbox\\MDBTEMP", Var.Folder.VSAPILogLocation);
                }
                else
                {
                    // Every type other than Exchange2010, including Unknown, uses the MDBDATA
                    // subfolder.
                    MapDir(SystemView.FileSystem, dirInstallPath + "\\MDBDATA", Var.Folder.VSAPILogLocation);
                }
            }
        }

        #endregion
    }
    public static partial class Var
    {
        public static partial class Folder
        {
            /// <summary>
            /// These keys carry the product's short name as a prefix so they stay separate from
            /// folder keys that other parts of the partial Var.Folder class define.
            /// </summary>
            public const String Install = "MsftExchange.Folder.Install";
            public const String VSAPILogLocation = "MsftExchange.Folder.VSAPILogLocation";
        }
       
    }
}
