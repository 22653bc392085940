/*
 * Drives the scan sequence for the power eraser window. When the view model is created, it routes
 * engine messages into the shared sub-item progress and starts a definition update on the
 * inherited background worker. When that update finishes, its handlers are swapped for the scan
 * handlers and the same worker runs again. The update therefore always comes before the scan, and
 * SmrDone finishes the run.
 */
using System;
using System.ComponentModel;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Ui.ViewModel;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    internal class SMRUiScanningVM : SMRUiScanningViewModel
    {
        public override string Source
        {
            get
            {
                return "SPE";
            }
        }
        public override string Title
        {
            get
            {
                return "  Alvovio Power Eraser";
            }
        }
        internal SMRUiScanningVM(SMRHomePageButton SMRHomePageButton)
            : base(SMRHomePageButton)
        {
            Created += new ViewModelEventHandler(SMRUiScanning_Created);
        }
        private void SMRUiScanning_Created(object sender, Object eventArgs)
        {
            App.Current.ProgressSubItem.Reset(Progress.ModeType.count, "Checking for updated definitions", 100);
            _SMRHomePageButton.GlobalSmr.SmrMessage +=new GlobalSmr.SmrMessageslEventHandler(SmrMessage);
            _Bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SmrDefUpdateDone);
            _Bw.DoWork += new DoWorkEventHandler(SmrDefUpdate);
            _Bw.RunWorkerAsync();
        }
        private void SmrDefUpdate(object sender, DoWorkEventArgs e)
        {
            new PingStart(GlobalSmr.SmrType.local_full, _SMRHomePageButton.GlobalSmr.NewScanGuid());
            _SMRHomePageButton.GlobalSmr.Smr.CheckForUpdates();
         }
        private void SmrDefUpdateDone(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both update handlers are detached first; otherwise the second RunWorkerAsync would
            // rerun the update and call this method again.
            _Bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(SmrDefUpdateDone);
            _Bw.DoWork -= new DoWorkEventHandler(SmrDefUpdate);
            App.Current.ProgressSubItem.Reset(Progress.ModeType.count, "Scanning your computer...",100);
            _Bw.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(SmrDone);
            _Bw.DoWork += new DoWorkEventHandler(SmrScan);
            _Bw.RunWorkerAsync();
        }
        private void SmrScan(object sender, DoWorkEventArgs e)
        {
            try
            {
                // If the scan throws, the exception is only reported, and SmrProgramList keeps
                // whatever value it had before.
                _SMRHomePageButton.GlobalSmr.SmrProgramList = _SMRHomePageButton.GlobalSmr.Smr.FindSuspiciousPrograms();
            }
            catch (Exception ex)
            {
                new ExceptionCaught("SPE", ex);
            }
        }
    }
}
