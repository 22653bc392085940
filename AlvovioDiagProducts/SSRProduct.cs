/*
 * Registers a second backup product with the diagnostics framework, following the same detection
 * steps as BESRProduct but with its own service, registry key and folder identifier. Init also
 * writes three help links into a database opened for an empty ObjectName, and shows any exception
 * from that in a message box. FindProduct stores the long name. Only when SetStatus finds the
 * service executable does it map the install directory and write a summary flow document from the
 * same embedded resource BESRProduct uses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Windows.Forms;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;


namespace Alvovio.Diag.Products {
   /// <summary>
   /// Product for doing diagnostics.
   /// </summary>
   class SSRProduct : ProductWrite ,IPlugin{
      public const string ProductNameLong = "Alvovio System Recovery";
      public const string ProductName = "SSR_LT";
      public const string ProductShortName = "SSR";
      /// <summary>
      /// Setters on these overrides discard assigned values.
      /// </summary>
      public override string Name { get { return ProductName; } set { } }
      public override string ShortName { get { return ProductShortName; } set { } }
      public override SdProdTbl.ProductType Type { get { return SdProdTbl.ProductType.Backup; } set { } }
      public override bool IsDisplayed { get { return true; } set { } }


      protected override ICollection<SdProdVersion> RecognizedVersions {
         get {
            var recog = new List<SdProdVersion>();

            string minSupportedVersion = "10.0.3.45857"; 
            // ProductName is passed as the version's third argument, matching the "SSR_LT" literal
            // that BESRProduct passes.
            recog.Add( new SdProdVersion( ProductShortName, minSupportedVersion, ProductName, SdProdVersionTbl.VersionStatus.Prod ) );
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

      public void Init(ObjectName source)
      {
         InitProduct();
         try
         {
            // The using block disposes the database after the three writes, including when a Write
            // throws.
            using( var odb = App.Current.Sdb.OpenDb(new ObjectName()) )
            {
               // The two DASH_Url links share the same key but map different names to "SSR.0" and
               // "SSR.1"; the PID link maps ProductName to "SSR.0".
               new SymHelpLink(SymHelpLink.Key.DASH_Url, "SSRDesktop_LT", "SSR.0").Write(odb);
               new SymHelpLink(SymHelpLink.Key.DASH_Url, "SSRServer_LT", "SSR.1").Write(odb);
               new SymHelpLink(SymHelpLink.Key.PID, ProductName, "SSR.0").Write(odb);
            }
         }
         catch(Exception exc)
         {
            System.Windows.Forms.MessageBox.Show("Exception: " + exc.Message + exc.StackTrace);
         }
      }
      public override void FindProduct() {
         new SdProdVar( ShortName, ShortName, SdProdVarTbl.ValueType.String, ProductNameLong ).Write( Db );
         DbVar.Set<string>( Db, ProductShortName, ProductNameLong, new ObjectName( this ) );
         // WriteInstallDir and the summary depend on Version, which SetStatus assigns, so they run
         // only after a Present result.
         if( SetStatus() == SdProdTbl.ProductStatus.Present ) {
            WriteInstallDir();
            new FlowDoc( "SSRSummary", SdResource.GetString( Assembly.GetExecutingAssembly(), "Alvovio.Diag.Products.Scripts.BESR_SSR_Summary.xaml" ), new ObjectName(), SdProd.ProductShortName.SSR.ToString() ).Write( Db );
         }
      }

      /// <summary>
      /// Find out whether product is present and write out the version if it is
      /// </summary>
      /// <returns>Found if product is present otherwise NotFound</returns>
      private SdProdTbl.ProductStatus SetStatus() {
         // An exception thrown before Present is set leaves NotFound; one thrown while reading the
         // file version leaves Present with Version unchanged.
         Status = SdProdTbl.ProductStatus.NotFound;
         try {
            var fi = FileInfo.LookupFromRegistryValue( Db, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\Alvovio System Recovery", "ImagePath", SystemView.Current );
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


            // On failure InstallDir stays empty and MapDir is still called with it.
            var di = DirectoryInfo.LookupFromRegistryValue( Db,@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio System Recovery\" + majorversion, "InstallDir", SystemView.LocalMachine );
            InstallDir = di.NativePath;
         } catch( Exception ) { }
         MapDir( SystemView.LocalMachine, InstallDir, BESR_SSRVar.Folder.SSR_Install );
      }
   } // class SSRProduct
} // Ns Alvovio.Diag.Products
