/*
 * Reports the counters of an SPE scan as a silent ping under the module name "Spe_Scan_Status".
 * The caller sets the counters first, then calls SendPing once.
 */
using Alvovio.Diag.Framework;


namespace Alvovio.Diag.Ui.Net3
{
    class SpeScanStatus : Framework.Ping
    {
        internal int NotSuspicious { get; set; }
        internal int CanRepair { get; set; }
        internal int CantRepair { get; set; }
        internal int NotSuspiciousCantRepair { get; set; }
        internal int DetectionsRep { get; set; }
        internal int DetectionsEngine { get; set; }
        internal int Total { get; set; }

        internal SpeScanStatus()
        {
            Module = "Spe_Scan_Status";
        }

        /// <summary>
        /// Each call appends all seven counters as string parameters before sending, so a second
        /// call on the same instance would add every parameter again.
        /// </summary>
        internal void SendPing()
        {
            ParameterList.Add(new Parameter("NotSuspicious", NotSuspicious.ToString()));
            ParameterList.Add(new Parameter("CanRepair", CanRepair.ToString()));
            ParameterList.Add(new Parameter("CantRepair", CantRepair.ToString()));
            ParameterList.Add(new Parameter("NotSuspiciousCantRepair", NotSuspiciousCantRepair.ToString()));
            ParameterList.Add(new Parameter("DetectionsRep", DetectionsRep.ToString()));
            ParameterList.Add(new Parameter("DetectionsEngine", DetectionsEngine.ToString()));
            ParameterList.Add(new Parameter("Total", Total.ToString()));

            SendSilentPing();
        }

    }
}
