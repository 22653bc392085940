/*
 * Home-page button that runs a scan and shows its results. A click scans only when
 * GlobalSmr.IsScanOk allows it. The scan creates a new record, then either runs the scanning view
 * model, silently or as a dialog, and opens a results panel, or, when the rootkit option is on,
 * exits home with the PsdOnly final result. Closing disposes the record and returns home.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    public class SPEButScan : SMRHomePageButton
    {
        public override bool HasCheckBox
        {
            get { return (true); }
        }

        /// <summary>
        /// Reads and writes go straight to GlobalSmr.IsScanRootKit, so the check box and the
        /// settings panel share one flag.
        /// </summary>
        public override bool IsCheckBoxChecked
        {
            get
            {
                return (this.GlobalSmr.IsScanRootKit);
            }

            set
            {
                this.GlobalSmr.IsScanRootKit = value;
            }
        }

        public override string CheckBoxText1
        {
            get
            {
                return ("Include a Rootkit Scan");
            }
        }

        public override string CheckBoxText2
        {
            get
            {
                return ("(Requires a reboot)");
            }
        }

        public override string ImageSource
        {
            get
            {
                return ("/AlvovioDiagUiNet3;component/Images/Scan.jpg");
            }
        }

        public override string Info
        {
            get
            {
                return ("Find and fix risks");
            }
        }

        public override string Title
        {
            get
            {
                return ("Scan for Risks");
            }
        }

        public SPEButScan(ViewModel viewModel, GlobalSmr globalSmr)
            : base(viewModel, globalSmr)
        {
        }

        public override void Clicked()
        {
            // When IsScanOk returns false, the click does nothing here.
            if (this.GlobalSmr.IsScanOk() == true)
            {
                this.SPEScan();
            }
        }

        public override System.Collections.Generic.List<Ui.SmrItem> DisplayList
        {
            get { return (this.CreateDisplayList()); }
        }
        
        // SPE scanning
        void SPEScan()        
        {
            try
            {
                this.GlobalSmr.CreateSmr(Framework.App.Current.MachineId);

                // A rootkit scan runs at boot: the session ends for the reboot instead of scanning
                // now.
                if (this.GlobalSmr.IsScanRootKit == false)
                {
                    if (Framework.App.Current.IsSilentMode)
                    {
                        new SMRUiScanningVM(this).Silent(this, null, true);
                    }
                    else
                    {
                        new SMRUiScanningVM(this).ShowDialog();
                    }

                    // A null program list after the scan shows a message box instead of a results
                    // panel, and the current view stays in place.
                    if (this.GlobalSmr.SmrProgramList != null)
                    {
                        (this.ViewModel as SPEMainViewModel).SPEUiViewModel.DisplayPanel(new SMRUiScanViewModel((this.ViewModel as SPEMainViewModel).SPEUiViewModel, this).Control as UIElement, new SMRUiViewModel.CloseView(this.CloseButton));
                    }
                    else
                    {
                        MessageBox.Show("No scan results were returned.");
                    }
                }
                else
                {
                    (this.ViewModel as SPEMainViewModel).SPEUiViewModel.ExitHome(Alvovio.Diag.Ui.GlobalSmr.FinalResultType.PsdOnly);
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // A COMException from the library is shown with its full ToString text, which
                // includes the stack trace.
                MessageBox.Show("Unable to use SPE Library.  Exception: " + Environment.NewLine + ex.ToString());
            }
            catch (Exception)
            {
            }
        }

        public override void CloseButton()
        {
            // Dispose and clearing run only when a record exists, so a repeated close does not
            // dispose twice.
            if (this.GlobalSmr.Smr != null)
            {
                this.GlobalSmr.Smr.Dispose();
                this.GlobalSmr.Smr = null;
            }

            (this.ViewModel as SPEMainViewModel).SPEUiViewModel.DisplayHome();
        }

        /// <summary>
        /// Built anew on each DisplayList read. Only programs that the current item filters accept,
        /// by type and converted disposition, are listed, so changing the filters and reading again
        /// gives a different list.
        /// </summary>
        private List<SmrItem> CreateDisplayList()
        {
            List<SmrItem> list = new List<SmrItem>();

            if (GlobalSmr.SmrProgramList != null)
            {
                foreach (var node in GlobalSmr.SmrProgramList)
                {
                    if (GlobalSmr.SmrItemFilters.IsSmrProgramDisplayed(node.Type, SpeSmrItem.ConvertDisposition(node.Disposition)) == true)
                    {
                        list.Add(new SpeSmrItem(node));
                    }
                }
            }

            return (list);
        }
    }
}
