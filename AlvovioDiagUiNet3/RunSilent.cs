/*
 * Runs the silent path chosen on the command line. The LPA option is checked before SPE, so at
 * most one of them runs, and the results are saved in every case.
 */
using Alvovio.Diag.Framework;
namespace Alvovio.Diag.Ui.Net3
{
    class RunSilent
    {
        internal RunSilent()
        {
            if (App.Current.CmdLine.IsCmdLineOption(CmdLineOption.LPA))
            {
                new LPAUiViewModel().RunSilent();
            }
            else if (App.Current.CmdLine.IsCmdLineOption(CmdLineOption.SPE))
            {
                new SPEUiViewModel().RunSilent();
            }

            App.Current.SilentSave();
        }
    }
}
