using System;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The window shown while a tool scans: the scan's progress and a Cancel button. The tool's
    /// view model starts the scan; ScanComplete ends the window.
    /// </summary>
    internal abstract class SMRUiScanningViewModel : FormViewModel<SMRUiScanning>
    {
        protected SMRHomePageButton _SMRHomePageButton;

        public abstract string Source { get; }
        public abstract string Title { get; }

        /// <summary>
        /// Set once the scan ended; the window may close then.
        /// </summary>
        public bool IsComplete { get; private set; }

        /// <summary>
        /// True while the tool's scan runs.
        /// </summary>
        public bool IsScanning
        {
            get { return _SMRHomePageButton.SmrScan.IsScanning; }
        }

        internal SMRUiScanningViewModel(SMRHomePageButton sMRHomePageButton)
        {
            _SMRHomePageButton = sMRHomePageButton;
        }

        /// <summary>
        /// The user cancelled: the tool stops its scan.
        /// </summary>
        public abstract void SetScanCanceled();

        /// <summary>
        /// The scan ended (result says how); the window closes.
        /// </summary>
        public virtual void ScanComplete(FinalResultType result, Exception ex)
        {
            IsComplete = true;
            if (ex != null)
            {
                new ExceptionCaught(Source, ex);
            }

            SMRUiScanning form = Control as SMRUiScanning;
            if (form != null && form.Visible)
            {
                form.Close();
            }
            else
            {
                Close(this);
            }
        }
    }
}
