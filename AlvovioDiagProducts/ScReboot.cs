using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Used to prompt user that they may require to reboot
    /// </summary>
    public class ScReboot : Collector
    {
        /// <summary>
        /// Only sets the flag; whether a reboot actually happens is left to whoever reads
        /// SdRebooter.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            SdRebooter.NeedsReboot = true;
            
            return SdCmdTbl.Status.Ok;
        }
    }
}
