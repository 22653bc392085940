/*
 * Home-page button that opens the load point settings panel, with no check box. Clicked wraps the
 * main view model's current LpSettings in a new LPASettingsViewModel, subscribes to its OK and
 * Cancel events and shows its control as a panel. OK copies AdditionalList into a fresh
 * ScanMoreList and stores the settings back on the main view model. Both OK and Cancel end in
 * CloseButton, which unsubscribes and returns to the home view.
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
    public class LPAButSetting : SMRHomePageButton
    {
        private LPASettingsViewModel _LPASettingsViewModel;
        public override bool HasCheckBox
        {
            get { return false; }
        }

        public override bool IsCheckBoxChecked { get; set; }

        public override string CheckBoxText1
        {
            get { return string.Empty; }
        }
        public override string CheckBoxText2
        {
            get { return string.Empty; }
        }

        public override string ImageSource
        {
            get { return @"/AlvovioDiagUiNet3;component/Images/Setting.jpg"; }
        }

        public override string Info
        {
            get { return "Options"; }
        }

        public override string Title
        {
            get { return "Settings"; }
        }

        public LPAButSetting(Alvovio.Diag.Ui.ViewModel viewModel, GlobalSmr globalSmr)
            : base(viewModel, globalSmr)
        {
        }

        public override void Clicked()
        {
            // A new settings view model replaces the field on each click.
            _LPASettingsViewModel = new LPASettingsViewModel((base.ViewModel as LPAMainViewModel).LpSettings);
            _LPASettingsViewModel.ClickedCancel += new EventHandler(_LPASettingsViewModel_CancelButton);
            _LPASettingsViewModel.ClickedOk += new EventHandler(_LPASettingsViewModel_OkButton);
            (base.ViewModel as LPAMainViewModel).LPAUiViewModel.DisplayPanel(((ViewModel)_LPASettingsViewModel).Control as UIElement, CloseButton);
        }

        void _LPASettingsViewModel_OkButton(object sender, EventArgs e)
        {
            // A fresh list replaces the old one, so entries removed in the dialog do not survive.
            _LPASettingsViewModel.LpSettings.ScanMoreList = new List<ScanMore>();
            foreach (ScanMore sm in _LPASettingsViewModel.AdditionalList)
            {
                _LPASettingsViewModel.LpSettings.ScanMoreList.Add(sm);
            }
            (base.ViewModel as LPAMainViewModel).LpSettings = _LPASettingsViewModel.LpSettings;
            CloseButton();
        }

        void _LPASettingsViewModel_CancelButton(object sender, EventArgs e)
        {
            CloseButton();
        }

        /// <summary>
        /// Relies on Clicked having set _LPASettingsViewModel first.
        /// </summary>
        public override void CloseButton()
        {
            // Removing through new delegate instances works because delegates compare equal by
            // target and method.
            _LPASettingsViewModel.ClickedCancel -= new EventHandler(_LPASettingsViewModel_CancelButton);
            _LPASettingsViewModel.ClickedOk -= new EventHandler(_LPASettingsViewModel_OkButton);

            (base.ViewModel as LPAMainViewModel).LPAUiViewModel.DisplayHome();
        }
    }
}
