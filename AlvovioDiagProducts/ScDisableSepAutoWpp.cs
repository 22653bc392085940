/*
 * Turns off the endpoint client's automatic debug logging by writing 0 to the Enabled value in the
 * 32-bit registry view; Run reports Failure when that write does not succeed.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class ScDisableSepAutoWpp : Collector
    {
        public override SdCmdTbl.Status Run()
        {
            if (Disable())
            {
                return SdCmdTbl.Status.Success;
            }
            else
            {
                return SdCmdTbl.Status.Failure;
            }
        }

        public bool Disable()
        {
            return WritableRegKey.TrySetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\DebugLogging",
                                            new RegDword("Enabled", 0), SystemView.Registry32);
        }
    }
}
