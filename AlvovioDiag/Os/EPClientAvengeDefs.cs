/*
 * Reports whether the Avenge definition set is installed by reading its folder from a registry
 * value under InstalledApps, and names the SharedDefs key whose contents are collected for it.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    ///
    ///Avenge
    ///
    class EPClientAvengeDefs : HawkingDef
    {
        internal override bool IsDefInstalled()
        {
            return IsDefInstalled( @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps", "AVENGEDEFS" );
        }

        internal override void CollectDefReg(HawkingDefReg hawkingDefReg)
        {
            hawkingDefReg.CollectFromRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\SharedDefs");
        }
    }
}
