/*
 * Shared string constants for the two recovery products: folder identifiers that each product
 * passes to MapDir, and registry key and value names matching the literals used in their lookups.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products {
   /// <summary>
   /// Class to hold constants
   /// </summary>
   public static class BESR_SSRVar {
      #region Folder
      public static class Folder {
         public const string BESR_Install = "BESR.Folder.Install";
         public const string SSR_Install = "SSR.Folder.Install";
      }
      #endregion Folder

      #region RegData
      public static class RegData {
         /// <summary>
         /// Key constants end with a backslash so a version string can be appended directly, as the
         /// product classes do.
         /// </summary>
         public const string BESR_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec System Recovery\";
         public const string SSR_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio System Recovery\";
         public const string SERVICE_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\";
         public const string VAL_ImagePath = @"ImagePath";
         public const string VAL_InstDir = @"InstallDir";
      }
      #endregion RegData

   } /* static class BESR_SSRVar */

} /* Ns Alvovio.Diag.Products */
