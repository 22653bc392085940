/*
 * The threat analysis section, filled at construction with one entry for each tool whose results
 * exist.
 */
using System.Windows.Media;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Os;
using Alvovio.Diag.Framework;
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    public class ThreatAnalysis : ScanSection
    {
        public ThreatAnalysis() : base("Threat Analysis") { AddLpa(); AddSpe(); }
        private void AddLpa()
        {
            // The load point entry is added unless its status is Missing; it uses the blue brush
            // and an empty subcommand.
            if (IsScanSubSectionPresent(AppUi.Button.LoadPoint) == false && new Os.LpaStatus().Status != Os.LpaStatus.StatusType.Missing)
            {
                SubSection.Add(new ScanSubSection(AppUi.Button.LoadPoint, "", "Load Point Analysis", Brushes.Blue));
            }
        }
        private void AddSpe()
        {
            // The power eraser entry is added only once its report has been saved.
            if (IsScanSubSectionPresent(AppUi.Button.SPE_RESULTS) == false && new SpeStatus().IsReportSaved)
            {
                SubSection.Add(new ScanSubSection(AppUi.Button.SPE_RESULTS, "", "Alvovio Power Eraser", Brushes.Blue));
            }
        }
    }
}
