using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The removals Power Eraser saved: pick one and Restore shows what it removed.
    /// </summary>
    public class SMRUiHistory : SdUserControl
    {
        internal Label SelectLabel;
        internal ListBox HistoryListBox;
        internal Button RestoreButton;
        internal Button ExitButton;

        public SMRUiHistory()
        {
            SelectLabel = new Label();
            HistoryListBox = new ListBox();
            RestoreButton = new Button();
            ExitButton = new Button();
            SuspendLayout();

            SelectLabel.AutoSize = true;
            SelectLabel.Location = new Point(12, 12);

            HistoryListBox.Location = new Point(12, 34);
            HistoryListBox.Size = new Size(400, 200);
            HistoryListBox.SelectedIndexChanged += new EventHandler(HistoryListBox_SelectedIndexChanged);

            RestoreButton.Enabled = false;
            RestoreButton.Location = new Point(256, 244);
            RestoreButton.Size = new Size(75, 23);
            RestoreButton.UseVisualStyleBackColor = true;
            RestoreButton.Click += new EventHandler(RestoreButton_Click);

            ExitButton.Location = new Point(337, 244);
            ExitButton.Size = new Size(75, 23);
            ExitButton.UseVisualStyleBackColor = true;
            ExitButton.Click += new EventHandler(ExitButton_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(SelectLabel);
            Controls.Add(HistoryListBox);
            Controls.Add(RestoreButton);
            Controls.Add(ExitButton);
            Name = "SMRUiHistory";
            Size = new Size(424, 280);
            ResumeLayout(false);
            PerformLayout();

            DataContextChanged += new DataContextChangedEventHandler(SMRUiHistory_DataContextChanged);
            Load += new EventHandler(SMRUiHistory_Load);
        }

        SMRUiHistoryViewModel ViewModel
        {
            get { return DataContext as SMRUiHistoryViewModel; }
        }

        void SMRUiHistory_DataContextChanged(object sender)
        {
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }

        void SMRUiHistory_Load(object sender, EventArgs e)
        {
            SelectLabel.Text = GetTranslation(ViewModel.SelectRestoreSessionStr.Id);
            RestoreButton.Text = GetTranslation(ViewModel.RestoreStr.Id);
            ExitButton.Text = GetTranslation(ViewModel.ExitStr.Id);
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HistoryList")
            {
                HistoryListBox.Items.Clear();
                foreach (RestoreFile restoreFile in ViewModel.HistoryList)
                {
                    HistoryListBox.Items.Add(restoreFile);
                }
            }
            else if (e.PropertyName == "IsRestoreEnabled")
            {
                RestoreButton.Enabled = ViewModel.IsRestoreEnabled;
            }
        }

        void HistoryListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewModel.SelectedItem = HistoryListBox.SelectedItem as RestoreFile;
        }

        void RestoreButton_Click(object sender, EventArgs e)
        {
            ViewModel.Open();
        }

        void ExitButton_Click(object sender, EventArgs e)
        {
            ViewModel.Close();
        }
    }
}
