using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Shows a tool's scan while it runs: what runs and a Cancel button. Closing it before the
    /// scan ended cancels the scan.
    /// </summary>
    public class SMRUiScanning : SdForm
    {
        internal Label OperationLabel;
        internal Label MessageLabel;
        internal ProgressBar ProgressBar;
        internal Button CancelScanButton;

        public SMRUiScanning()
        {
            OperationLabel = new Label();
            MessageLabel = new Label();
            ProgressBar = new ProgressBar();
            CancelScanButton = new Button();
            SuspendLayout();

            OperationLabel.AutoEllipsis = true;
            OperationLabel.Font = new Font(Font, FontStyle.Bold);
            OperationLabel.Location = new Point(12, 12);
            OperationLabel.Size = new Size(420, 18);

            MessageLabel.AutoEllipsis = true;
            MessageLabel.Location = new Point(12, 34);
            MessageLabel.Size = new Size(420, 48);

            ProgressBar.Location = new Point(12, 88);
            ProgressBar.Size = new Size(420, 18);
            ProgressBar.Style = ProgressBarStyle.Marquee;

            CancelScanButton.Location = new Point(357, 116);
            CancelScanButton.Size = new Size(75, 23);
            CancelScanButton.Text = "Cancel";
            CancelScanButton.UseVisualStyleBackColor = true;
            CancelScanButton.Click += new EventHandler(CancelScanButton_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(444, 151);
            Controls.Add(OperationLabel);
            Controls.Add(MessageLabel);
            Controls.Add(ProgressBar);
            Controls.Add(CancelScanButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SMRUiScanning";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);

            Load += new EventHandler(SMRUiScanning_Load);
            FormClosing += new FormClosingEventHandler(SMRUiScanning_FormClosing);
            FormClosed += new FormClosedEventHandler(SMRUiScanning_FormClosed);
        }

        SMRUiScanningViewModel ViewModel
        {
            get { return DataContext as SMRUiScanningViewModel; }
        }

        void SMRUiScanning_Load(object sender, EventArgs e)
        {
            Text = ViewModel.Title.Trim();
            App.Current.ProgressSubItem.ProgressUpdated += new Progress.ProgressUpdatedEventHandler(ProgressSubItem_ProgressUpdated);
        }

        void ProgressSubItem_ProgressUpdated(Progress sender)
        {
            string operation = sender.Operation;
            string message = sender.Message;
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new Action(() =>
                {
                    OperationLabel.Text = operation;
                    MessageLabel.Text = message;
                }));
            }
        }

        void CancelScanButton_Click(object sender, EventArgs e)
        {
            CancelScanButton.Enabled = false;
            ViewModel.SetScanCanceled();
        }

        /// <summary>
        /// Closing the window while the scan runs cancels it.
        /// </summary>
        void SMRUiScanning_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!ViewModel.IsComplete && ViewModel.IsScanning)
            {
                ViewModel.SetScanCanceled();
            }
        }

        void SMRUiScanning_FormClosed(object sender, FormClosedEventArgs e)
        {
            App.Current.ProgressSubItem.ProgressUpdated -= new Progress.ProgressUpdatedEventHandler(ProgressSubItem_ProgressUpdated);
        }
    }
}
