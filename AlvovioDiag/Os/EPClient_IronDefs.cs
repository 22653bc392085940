/*
 * Three definition types differ only in their folder and key names. Each one checks for its own
 * folder under the expanded DEFINITIONSROOT and, on a hit, leaves Dir there for the later
 * collection steps. Each then has registry collection read the SharedDefs subkey that carries that
 * folder's name.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    ///
    ///IRON
    ///
    class EPClientIronRevocationDefs : HawkingDef
    {
        internal override bool IsDefInstalled()
        {
            // IsDefInstalledPEM assigns Dir before testing it, so Dir changes even when this
            // returns false.
            return IsDefInstalledPEM("DEFINITIONSROOT", @"\Definitions\IronRevocationDefs");
        }

        internal override void CollectDefReg(HawkingDefReg hawkingDefReg)
        {
            hawkingDefReg.CollectFromRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\SharedDefs\IronRevocationDefs");
        }
    }
    /////////////////////////////////////////////////////////////////
    ///
    ///IRON
    ///
    class EPClientIronSettingsDefs : HawkingDef
    {
        internal override bool IsDefInstalled()
        {
            // Same check as the revocation type, aimed at the IronSettingsDefs folder.
            return IsDefInstalledPEM("DEFINITIONSROOT", @"\Definitions\IronSettingsDefs");
        }

        internal override void CollectDefReg(HawkingDefReg hawkingDefReg)
        {
            hawkingDefReg.CollectFromRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\SharedDefs\IronSettingsDefs");
        }
    }
    /////////////////////////////////////////////////////////////////
    ///
    ///IRON
    ///
    class EPClientIronWhiteListDefs : HawkingDef
    {
        internal override bool IsDefInstalled()
        {
            // Same check again, aimed at the IronWhiteListDefs folder.
            return IsDefInstalledPEM("DEFINITIONSROOT", @"\Definitions\IronWhiteListDefs");
        }

        internal override void CollectDefReg(HawkingDefReg hawkingDefReg)
        {
            hawkingDefReg.CollectFromRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\SharedDefs\IronWhiteListDefs");
        }
    }
}
