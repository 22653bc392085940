/*
 * Builds the settings panel by hand from a rootkit checkbox, a proxy settings control, and OK and
 * Cancel buttons. Its view model is read from DataContext on each use. On Load, the checkbox is
 * bound to the view model's copy of the rootkit flag, and the proxy control is filled from the
 * scan's settings. The buttons forward to ClickOk and ClickCancel, where the choices are either
 * written back or dropped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Power Eraser settings: the rootkit scan and the proxy. OK keeps them, Cancel drops them.
    /// </summary>
    public class SPESettings : SdUserControl
    {
        internal CheckBox RootKitCheck;
        internal SMRUiProxy smrUiProxy1;
        internal Button OkButton;
        internal Button CancelButtonControl;

        public SPESettings()
        {
            RootKitCheck = new CheckBox();
            smrUiProxy1 = new SMRUiProxy();
            OkButton = new Button();
            CancelButtonControl = new Button();
            // Layout is suspended while the child controls are set up and resumed at the end, so
            // they are arranged once.
            SuspendLayout();

            RootKitCheck.AutoSize = true;
            RootKitCheck.Location = new Point(12, 12);
            RootKitCheck.Text = "Include a rootkit scan (requires a restart)";

            smrUiProxy1.Location = new Point(4, 40);
            smrUiProxy1.Name = "smrUiProxy1";

            OkButton.Location = new Point(250, 330);
            OkButton.Size = new Size(75, 23);
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;
            OkButton.Click += new EventHandler(OkButton_Click);

            CancelButtonControl.Location = new Point(331, 330);
            CancelButtonControl.Size = new Size(75, 23);
            CancelButtonControl.Text = "Cancel";
            CancelButtonControl.UseVisualStyleBackColor = true;
            CancelButtonControl.Click += new EventHandler(CancelButtonControl_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(RootKitCheck);
            Controls.Add(smrUiProxy1);
            Controls.Add(OkButton);
            Controls.Add(CancelButtonControl);
            Name = "SPESettings";
            Size = new Size(420, 366);
            ResumeLayout(false);
            PerformLayout();

            // Binding waits for Load, after construction, because the view model is only reachable
            // through DataContext.
            Load += new EventHandler(SPESettings_Load);
        }

        SPESettingsViewModel ViewModel
        {
            get { return DataContext as SPESettingsViewModel; }
        }

        void SPESettings_Load(object sender, EventArgs e)
        {
            // OnPropertyChanged pushes each click into the view model's own copy, not into the
            // scan, so Cancel leaves the scan's flag as it was.
            RootKitCheck.DataBindings.Add("Checked", ViewModel, "IsScanRootKit", false, DataSourceUpdateMode.OnPropertyChanged);
            smrUiProxy1.SetSMRSettings(ViewModel.SmrScan.SmrSetting);
        }

        void OkButton_Click(object sender, EventArgs e)
        {
            ViewModel.ClickOk();
        }

        void CancelButtonControl_Click(object sender, EventArgs e)
        {
            ViewModel.ClickCancel();
        }
    }
}
