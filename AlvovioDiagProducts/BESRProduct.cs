/*
 * Registers one backup product with the diagnostics framework and detects it on the scanned
 * machine. FindProduct records the product's long name and then calls SetStatus. SetStatus
 * resolves the executable named by a service's ImagePath registry value and, when that file
 * exists, sets Status to Present and Version from the file. Only then does WriteInstallDir run,
 * because it builds a registry key path from that Version; it records the trimmed version and maps
 * the install directory. FindProduct then stores a summary flow document loaded from an embedded
 * resource.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;


namespace Alvovio.Diag.Products {
   /// <summary>
   /// Product for doing diagnostics.
   /// </summary>
   class BESRProduct : ProductWrite,IPlugin {
      public const string ProductNameLong = "Backup Exec System Recovery";
      public const string ProductName = "BESR_LT";
      public const string ProductShortName = "BESR";

      /// <summary>
      /// The setters here and on the following properties discard assigned values, so these members
      /// always return the constants above.
      /// </summary>
      public override string Name { get { return ProductName; } set { } }
      public override string ShortName { get { return ProductShortName; } set { } }

      public string _ProductNameLong { get { return ProductNameLong; } set { } }
      public override SdProdTbl.ProductType Type { get { return SdProdTbl.ProductType.Backup; } set { } }
      public override bool IsDisplayed { get { return true; } set { } }

      protected override ICollection<SdProdVersion> RecognizedVersions {
         get {
            var recog = new List<SdProdVersion>();
            string minSupportedVersion = "10.0.3.45857"; 
            // The third argument is the literal "SSR_LT", the same value as
            // SSRProduct.ProductName, not this class's own ProductName.
            recog.Add( new SdProdVersion( ProductShortName, minSupportedVersion, "SSR_LT", SdProdVersionTbl.VersionStatus.Prod ) );
            return recog;
         }
      }

      public override List<string> ProductFileXml {
         get {
            var lstProductFiles = new List<string>() { "ProductBESR_SSR.xml" };
            return lstProductFiles;
         }
      }

      public override Assembly Assembly { get { return Assembly.GetExecutingAssembly(); } }


      public override ObjectName Source { get { return new ObjectName( this ); } set { } }
      /// <summary>
      /// The source argument is ignored; initialization is left to InitProduct.
      /// </summary>
      public void Init( ObjectName source ) {
         InitProduct();
      }

      public override void FindProduct() {
         new SdProdVar( ShortName, ShortName, SdProdVarTbl.ValueType.String, _ProductNameLong ).Write( Db );
         DbVar.Set<string>( Db, ShortName, _ProductNameLong, new ObjectName( this ) );
         if( SetStatus() == SdProdTbl.ProductStatus.Present ) {
            WriteInstallDir();
            new FlowDoc( "BESRSummary", SdResource.GetString( Assembly.GetExecutingAssembly(), "Alvovio.Diag.Products.Scripts.BESR_SSR_Summary.xaml" ), new ObjectName(), SdProd.ProductShortName.BESR.ToString() ).Write( Db );
         }
      }

	  /// <summary>
	  /// Find out whether product is present and write out the version if it is
	  /// </summary>
	  /// <returns>Found if product is present otherwise NotFound</returns>
      private SdProdTbl.ProductStatus SetStatus() {
         // Reset first so that a lookup that finds nothing, or throws before the file is
         // confirmed, reports NotFound rather than a status left from an earlier call.
         Status = SdProdTbl.ProductStatus.NotFound;
         try {
            var fi = FileInfo.LookupFromRegistryValue( Db, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\Backup Exec System Recovery", "ImagePath", SystemView.Current );
            if( FileInfo.IsPresent( fi ) ) {
               Status = SdProdTbl.ProductStatus.Present;
               Version = fi.Version.Version;
            }
         } catch( Exception ) { }
         return Status;
      }

      private void WriteInstallDir() {

           var majorversion = SdVersion.TrimVersion(Version,1);

            new SdProdVar( ShortName, ShortName+".InPathVersion", SdProdVarTbl.ValueType.String, majorversion ).Write( Db );

         string InstallDir = "";
         try {
               
            // The key path ends with the trimmed version, which is why WriteInstallDir must follow
            // a successful SetStatus. If the lookup throws, InstallDir stays empty and MapDir
            // below still receives it.
            var di = DirectoryInfo.LookupFromRegistryValue(Db, @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec System Recovery\" + majorversion, "InstallDir", SystemView.LocalMachine);
            InstallDir = di.NativePath;
         } catch( Exception ) { }
         MapDir( SystemView.LocalMachine, InstallDir, BESR_SSRVar.Folder.BESR_Install );
      }
   } // class BESRProduct
} // Ns Alvovio.Diag.Products
