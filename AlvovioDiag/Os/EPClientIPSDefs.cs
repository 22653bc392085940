/*
 * Checks for the IPSDefs folder under the expanded DEFINITIONSROOT, setting Dir as it goes, and
 * has registry collection read the IPSDefs subkey under SharedDefs.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
///
///IPS
///
    class EPClientIPSDefs : HawkingDef
    {
        internal override bool IsDefInstalled()
        {            
            return IsDefInstalledPEM( "DEFINITIONSROOT", @"\Definitions\IPSDefs" );
        }

        internal override void CollectDefReg(HawkingDefReg hawkingDefReg)
        {
            hawkingDefReg.CollectFromRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\SharedDefs\IPSDefs");
        }
    }
}
