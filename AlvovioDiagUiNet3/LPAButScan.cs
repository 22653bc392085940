/*
 * Home-page button that runs a load point scan. The constructor checks the database for an
 * installed product to decide whether the check box shows, and starts it checked when it does.
 * Clicked creates a new SMR on the shared GlobalSmr and runs the scanning view model, either
 * silently or as a modal dialog. After a completed scan outside silent mode, it shows either an
 * extended results panel or a no-rep-db panel, and both of those close through CloseButton.
 * DisplayList is rebuilt from the database on every read and filtered by the GlobalSmr item
 * filters.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Alvovio.Diag.Ui.Net3
{
    public class LPAButScan : SMRHomePageButton
    {
        private bool _HasCheckBox = false;
        public override bool HasCheckBox
        {
            get { return _HasCheckBox; }
        }

        public override bool IsCheckBoxChecked { get; set; }

        public override string CheckBoxText1
        {
            get { return "Collect SEP data for a"; }
        }
        public override string CheckBoxText2
        {
            get { return "Alvovio Support case."; }
        }

        public override string ImageSource
        {
            get { return @"/AlvovioDiagUiNet3;component/Images/Scan.jpg"; }
        }

        public override string Info
        {
            get { return "Find possible risks"; }
        }

        public override string Title
        {
            get { return "Scan"; }
        }

        public override List<SmrItem> DisplayList
        {
            get { return CreateDisplayList(); }
        }

        public LPAMainViewModel ViewModel
        {
            get { return base.ViewModel as LPAMainViewModel; }
        }

        public LPAButScan(Alvovio.Diag.Ui.ViewModel viewModel, GlobalSmr globalSmr)
            : base(viewModel, globalSmr)
        {
            // The database handle is opened for this one check and disposed by the using block.
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                _HasCheckBox = Tables.SdProd.IsInstalled(db, Tables.SdProd.ProductShortName.SepHidden.ToString());
                // The check box starts checked exactly when it is shown.
                IsCheckBoxChecked = _HasCheckBox;
            }
        }

        public override void Clicked()
        {
            try
            {
                // The SMR must exist before the scanning view model is built from this button.
                base.GlobalSmr.CreateSmr(App.Current.MachineId);
                SMRUiScanningLpVM scanningLpVM = new SMRUiScanningLpVM(this);
                // Silent mode runs the scan through Silent instead of opening a window, and no
                // results panel follows.
                if (App.Current.IsSilentMode)
                {
                    ((ViewModel)scanningLpVM).Silent(this, null, true);
                }
                else
                {
                    scanningLpVM.ShowDialog();
                }


                // FinalResult is read only after the scan has returned, because both ShowDialog
                // and Silent run before this check.
                if (this.ViewModel.LPAUiViewModel.FinalResult == GlobalSmr.FinalResultType.Completed && (App.Current.IsSilentMode == false))
                {
                    if (base.GlobalSmr.IsRepDbAvailable)
                    {
                        this.ViewModel.LPAUiViewModel.DisplayPanel(((ViewModel)new LoadPointExViewModel(this.ViewModel.LPAUiViewModel, this)).Control as UIElement, CloseButton, true);
                    }
                    else
                    {
                        this.ViewModel.LPAUiViewModel.DisplayPanel(((ViewModel)new LpaNoRepDbViewModel(this.ViewModel.LPAUiViewModel, this)).Control as UIElement, CloseButton);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the scan or the panels is reported with its full text instead
                // of propagating.
                MessageBox.Show("SMR exception:" + Environment.NewLine + ex.ToString());
            }
        }

        public override void CloseButton()
        {
            // With no current SMR, disposal is skipped, so CloseButton can also run after an
            // earlier close.
            if (base.GlobalSmr.Smr != null)
            {
                base.GlobalSmr.Smr.Dispose();
                // Cleared after disposal so later checks see null and do not dispose it again.
                base.GlobalSmr.Smr = null;
            }

            this.ViewModel.LPAUiViewModel.DisplayHome();
        }

        private List<SmrItem> CreateDisplayList()
        {
            List<SmrItem> displayList = new List<SmrItem>();
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                // The sorted order from the lookup is kept; filtering only removes entries.
                List<Alvovio.Diag.Tables.SmrLpFile> list = Alvovio.Diag.Tables.SmrLpFile.LookupListSorted(db);

                foreach (Alvovio.Diag.Tables.SmrLpFile smrLpFile in list)
                {
                    // Skip filtered items
                    if (!base.GlobalSmr.SmrItemFilters.IsSmrProgramDisplayed(smrLpFile.FileType, smrLpFile.Status))
                    {
                        continue;
                    }

                    displayList.Add(new LpSmrItem(smrLpFile));
                }
            }
            return displayList;
        }

    }
}
