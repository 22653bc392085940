/*
 * Reports the status of the service given by EPConsoleServices.SybaseForThisSystem; all checking
 * is inherited from RptServices, and the constructor supplies only the category, short name, text
 * prefix and name.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Report the status of the EPConsole Db service. 
    /// </summary>
    public class RHC_SybaseService : RptServices
    {
        public RHC_SybaseService()
            : base(EPConsoleServices.SybaseForThisSystem)
        {
            SetCategory = SdProdScanTbl.CategoryType.RpdHealthCheck;
            SetShortName = "EPConsole";
            LTPrefix = "EPConsole_RHC_SybaseService";
            Name = "Sybase";
        }
    }
}
