/*
 * Unlike most definition types, this one reads its folder from the SyvenorData-cndcipsdefs value
 * under InstalledApps. Its registry data comes from the subkey of the same name under SharedDefs.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    ///
    ///Enterprise
    ///
    class EPClientNTPDefs : HawkingDef
    {
        internal override bool IsDefInstalled()
        {
            return IsDefInstalled(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps", "SyvenorData-cndcipsdefs");
        }

        internal override void CollectDefReg(HawkingDefReg hawkingDefReg)
        {
            hawkingDefReg.CollectFromRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\SharedDefs\SyvenorData-cndcipsdefs");
        }
    }
}
