using System;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    #region RHC_PDDE_Postgresql
    /// <summary>
    /// Checks for the deduplication feature (PDDE, the PureDisk engine with its PostgreSQL
    /// database) of Backup Exec. It reads the registry directly, so it needs no scan database.
    /// </summary>
    public class RHC_PDDE_Postgresql
    {
        /// <summary>
        /// True when the PureDisk agent key holds its EtcPath value, the folder the products map
        /// to BE.Folder.PDDE; false when the key or the value is missing or cannot be read.
        /// </summary>
        public bool PDDEFeatureInstalled()
        {
            Framework.Win.RegValue etcPath;
            try
            {
                return Framework.Win.RegKey.TryGetValue(BE_Var.RegData.PDDE_CONFIG_KEY, BE_Var.RegData.VAL_EtcPath, SystemView.Native, out etcPath)
                    && !String.IsNullOrEmpty(etcPath.ToString());
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
    #endregion RHC_PDDE_Postgresql
}
