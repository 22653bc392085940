/*
 * Specializes the shared report opener for this UI: the work and completion callbacks that the
 * base passes to ShowProgressDialog are handed to SdBackgroundWorker.Do.
 */
namespace Alvovio.Diag.Ui.Net2
{
    using System.ComponentModel;
    using Alvovio.Diag.Framework;

    public class OpenReportFile : Alvovio.Diag.Ui.OpenReportFile
    {
        public OpenReportFile()
        {
        }

        /// <summary>
        /// The report to open; without it Open asks the user for one.
        /// </summary>
        public OpenReportFile(string file)
            : base(file)
        {
        }

        protected override void ShowProgressDialog(
            string filename,
            System.Action<BackgroundWorker> workfn,
            System.Action<RunWorkerCompletedEventArgs> work_complete_fn)
        {
            // Wrapping workfn lets a void action fit Do's value-returning delegate, and the true
            // it returns carries no meaning.
            SdBackgroundWorker.Do<bool>(
                bw => { workfn(bw); return true; },
                work_complete_fn, null);
        }
    }
}
