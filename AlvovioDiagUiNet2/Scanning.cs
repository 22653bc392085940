using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The window shown while the scan runs: what runs now, a moving bar and a Cancel button.
    /// Closing it before the scan finished asks to cancel the scan instead.
    /// </summary>
    public class Scanning : SdForm
    {
        internal Label ScanningLabel;
        internal Label OperationLabel;
        internal ProgressBar ScanningProgressBar;
        internal FlowLayoutPanel ResultsFlowLayoutPanel;
        internal Button CancelScanButton;

        public Scanning()
        {
            ScanningLabel = new Label();
            OperationLabel = new Label();
            ScanningProgressBar = new ProgressBar();
            ResultsFlowLayoutPanel = new FlowLayoutPanel();
            CancelScanButton = new Button();
            SuspendLayout();

            ScanningLabel.AutoSize = true;
            ScanningLabel.Font = new Font(Font, FontStyle.Bold);
            ScanningLabel.Location = new Point(12, 12);
            ScanningLabel.Text = "Scanning...";

            OperationLabel.AutoEllipsis = true;
            OperationLabel.Location = new Point(12, 34);
            OperationLabel.Size = new Size(420, 16);

            ScanningProgressBar.Location = new Point(12, 56);
            ScanningProgressBar.Maximum = 100;
            ScanningProgressBar.Size = new Size(420, 20);

            ResultsFlowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            ResultsFlowLayoutPanel.Location = new Point(12, 84);
            ResultsFlowLayoutPanel.Size = new Size(420, 40);

            CancelScanButton.Location = new Point(357, 132);
            CancelScanButton.Size = new Size(75, 23);
            CancelScanButton.Text = "Cancel";
            CancelScanButton.UseVisualStyleBackColor = true;
            CancelScanButton.Click += new EventHandler(CancelScanButton_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(444, 167);
            Controls.Add(ScanningLabel);
            Controls.Add(OperationLabel);
            Controls.Add(ScanningProgressBar);
            Controls.Add(ResultsFlowLayoutPanel);
            Controls.Add(CancelScanButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Scanning";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Scanning";
            ResumeLayout(false);
            PerformLayout();

            DataContextChanged += new DataContextChangedEventHandler(Scanning_DataContextChanged);
            Load += new EventHandler(Scanning_Load);
            FormClosing += new FormClosingEventHandler(Scanning_FormClosing);
            FormClosed += new FormClosedEventHandler(Scanning_FormClosed);
        }

        /// <summary>
        /// Set by the view model once the scan is over; until then the window does not close.
        /// </summary>
        internal bool ScanFinished { get; set; }

        ScanningViewModel ViewModel
        {
            get { return DataContext as ScanningViewModel; }
        }

        void Scanning_DataContextChanged(object sender)
        {
            if (ViewModel != null)
            {
                ViewModel.ScanningLabel = ScanningLabel;
                ViewModel.ScanningProgressBar = ScanningProgressBar;
                ViewModel.ResultsFlowLayoutPanel = ResultsFlowLayoutPanel;
            }
        }

        void Scanning_Load(object sender, EventArgs e)
        {
            ViewModel.UiInit();
            App.Current.ProgressOverall.ProgressUpdated += new Progress.ProgressUpdatedEventHandler(ProgressOverall_ProgressUpdated);
        }

        /// <summary>
        /// The progress changes on the scan's thread; the label is set on this window's thread.
        /// </summary>
        void ProgressOverall_ProgressUpdated(Progress sender)
        {
            string operation = sender.Operation;
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new Action(() => OperationLabel.Text = operation));
            }
        }

        void CancelScanButton_Click(object sender, EventArgs e)
        {
            ViewModel.CancelScan(true);
        }

        void Scanning_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!ScanFinished)
            {
                e.Cancel = true;
                ViewModel.CancelScan(true);
            }
        }

        void Scanning_FormClosed(object sender, FormClosedEventArgs e)
        {
            App.Current.ProgressOverall.ProgressUpdated -= new Progress.ProgressUpdatedEventHandler(ProgressOverall_ProgressUpdated);
        }
    }
}
