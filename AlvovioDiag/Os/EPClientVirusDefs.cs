/*
 * Checks for the VirusDefs folder under the expanded DEFINITIONSROOT. Registry collection reads
 * the SharedDefs key itself rather than a VirusDefs subkey.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    ///
    ///VirusDefs
    ///
    class EPClientVirusDefs : HawkingDef
    {
        internal override bool IsDefInstalled()
        {
            return IsDefInstalledPEM( "DEFINITIONSROOT", @"\Definitions\VirusDefs" );
        }

        internal override void CollectDefReg(HawkingDefReg hawkingDefReg)
        {
            hawkingDefReg.CollectFromRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\SharedDefs");
        }
    }
}
