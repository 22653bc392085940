/*
 * Holds EPCVersion records in a DbVarClass subclass whose Dll override names EPClient.dll. Each
 * EPCVersion is a plain holder for a name, a file name, a path and a version string.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
   public class EPClientVersions : DbVarClass<EPClientVersions>
   {
      protected override string Dll
      {
         get { return "EPClient.dll"; }
      }

      public List<EPCVersion> VersionList { get; set; }

      public EPClientVersions()
      {
         // The list starts empty rather than null, so callers can enumerate VersionList or add to
         // it right away.
         VersionList = new List<EPCVersion>();
      }
   }

   /// <summary>
   /// Helper class for the database Version Key
   /// </summary>
   public class EPCVersion
   {
      public string Name { get; set; }
      public string FileName { get; set; }
      public string Path { get; set; }
      public string  Version { get; set; }


      /// <summary>
      /// Every field starts as an empty string, so a record read before it is filled never yields
      /// null.
      /// </summary>
      public EPCVersion()
      {
         Name = String.Empty;
         FileName = String.Empty;
         Path = String.Empty;
         Version = String.Empty;

      }

      public EPCVersion( string name, string fileName, string path , string version)
      {
         Name = name;
         FileName = fileName;
         Path = path;
         Version = version;
      }
   }

}
