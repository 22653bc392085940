/*
 * Lists the tool's command-line options as enum members, plus readable aliases that reuse the
 * numeric value of an existing option.
 */
namespace Alvovio.Diag.Framework
{
    public enum CmdLineOption
    {
        ActualCmdLine,
        bestchk,
        debug,
        dest,
        disable,
        enable,
        forsupport,
        ftpup,
        healthchk,
        httpup,
        iso,
        lang,
        lpa,
        net2,
        noup,
        open,
        prechk,
        relaunch,
        s,
        spe,
        teldebug,
        wizno,
        wizprod,
        wizqa,
        ep_debug,
        ep_nodebug,
        extractfiles,
        extractevtlogs,

        /// <summary>
        /// Each alias equals its target, so LPA == lpa; calling ToString on such a value may return
        /// either name.
        /// </summary>
        LPA = lpa,
        SPE = spe,
        AutoLaunch = relaunch,
        EpDebug = ep_debug,
        EpNoDebug = ep_nodebug,
        IsWizard = wizprod,
        WizScan = wizqa,
        Debug_DisableAll = disable,
        Debug_EnableDefault = enable
    }
}
