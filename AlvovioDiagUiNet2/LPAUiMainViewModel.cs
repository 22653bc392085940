using System.Collections.Generic;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The home view of the Load Point Analysis window: Scan and Settings, sharing one scan and
    /// the settings of what to scan (load points by default).
    /// </summary>
    public class LPAUiMainViewModel : SMRUiMainViewModel
    {
        readonly SmrScanLPA _SmrScanLPA;

        internal LPAUiViewModel LPAUiViewModel { get; private set; }

        internal LpSettings LpSettings { get; set; }

        public LPAUiMainViewModel(LPAUiViewModel lPAUiViewModel)
        {
            LPAUiViewModel = lPAUiViewModel;
            Title1 = "LPATitleA1_LT";
            Title2 = "LPATitleA2_LT";

            LpSettings = new LpSettings();
            LpSettings.ScanLP.IsSelected = true;

            _SmrScanLPA = new SmrScanLPA();
            ButtonList = new List<SMRHomePageButton>();
            ButtonList.Add(new LPAButScan(this, _SmrScanLPA));
            ButtonList.Add(new LPAButSetting(this, _SmrScanLPA));
        }

        public override void Exit()
        {
            LPAUiViewModel.Exit();
        }

        /// <summary>
        /// A silent run scans at once.
        /// </summary>
        public override void RunningSilent(object sender, object eventArgs)
        {
            ButtonList[0].Clicked();
            Close(this);
        }
    }

    /// <summary>
    /// Runs the load point scan in the scanning window, then shows its results.
    /// </summary>
    public class LPAButScan : SMRHomePageButton
    {
        public override bool HasCheckBox { get { return false; } }
        public override bool IsCheckBoxChecked { get; set; }
        public override string ImageSource { get { return @"Scan.jpg"; } }

        public LPAButScan(ViewModel viewModel, SmrScan smrScan)
            : base(viewModel, smrScan)
        {
            Title = "LPAScanTitle_LT";
            Info = "LPAScanInfo_LT";
            SetInitialTranslation();
        }

        LPAUiMainViewModel MainViewModel
        {
            get { return (LPAUiMainViewModel)ViewModel; }
        }

        public override void Clicked()
        {
            CreateSmr();

            SMRUiScanningLpVM smrScanning = new SMRUiScanningLpVM(this);
            if (Alvovio.Diag.Framework.App.Current.IsSilentMode)
            {
                smrScanning.Silent(this, null, true);
                return;
            }
            smrScanning.ShowDialog();

            if (MainViewModel.LPAUiViewModel.FinalResult != GlobalSmr.FinalResultType.Canceled)
            {
                MainViewModel.LPAUiViewModel.DisplayPanel(new SMRUiScanExVM().Control, CloseButton);
            }
        }

        public override void CloseButton()
        {
            SmrScan.DisposeSmr();
            MainViewModel.LPAUiViewModel.DisplayHome();
        }
    }

    /// <summary>
    /// Shows the settings of what the load point scan looks at, and the proxy.
    /// </summary>
    public class LPAButSetting : SMRHomePageButton
    {
        public override bool HasCheckBox { get { return false; } }
        public override bool IsCheckBoxChecked { get; set; }
        public override string ImageSource { get { return @"Setting.jpg"; } }

        public LPAButSetting(ViewModel viewModel, SmrScan smrScan)
            : base(viewModel, smrScan)
        {
            Title = "LPASettingTitle_LT";
            Info = "LPASettingInfo_LT";
            SetInitialTranslation();
        }

        public override void Clicked()
        {
            ((LPAUiMainViewModel)ViewModel).LPAUiViewModel.DisplayPanel(new LPASettingsViewModel(this).Control, CloseButton);
        }

        public override void CloseButton()
        {
            ((LPAUiMainViewModel)ViewModel).LPAUiViewModel.DisplayHome();
        }
    }
}
