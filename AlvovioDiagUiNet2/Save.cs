using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// What a save page's view model needs from the page.
    /// </summary>
    internal interface ISaveViewModel
    {
        Label SaveFileName { get; set; }
        TextBox DestFolder { get; set; }
        void Save();
        void ButtonBrowseClicked();
    }

    /// <summary>
    /// Saving the session: the report's file name, the folder it goes to (typed or browsed to)
    /// and the Save button.
    /// </summary>
    public class Save : SdUserControl
    {
        internal Label TitleLabel;
        internal Label FileNameLabel;
        internal Label SaveFileName;
        internal Label FolderLabel;
        internal TextBox DestFolder;
        internal Button BrowseButton;
        internal Button SaveButton;

        public Save()
        {
            TitleLabel = new Label();
            FileNameLabel = new Label();
            SaveFileName = new Label();
            FolderLabel = new Label();
            DestFolder = new TextBox();
            BrowseButton = new Button();
            SaveButton = new Button();
            SuspendLayout();

            TitleLabel.AutoSize = true;
            TitleLabel.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            TitleLabel.Location = new Point(12, 12);
            TitleLabel.Text = "Save the Report";

            FileNameLabel.AutoSize = true;
            FileNameLabel.Location = new Point(12, 48);
            FileNameLabel.Text = "File name:";

            SaveFileName.AutoSize = true;
            SaveFileName.Location = new Point(90, 48);
            SaveFileName.Name = "SaveFileName";

            FolderLabel.AutoSize = true;
            FolderLabel.Location = new Point(12, 78);
            FolderLabel.Text = "Save in:";

            DestFolder.Location = new Point(90, 75);
            DestFolder.Name = "DestFolder";
            DestFolder.Size = new Size(320, 20);
            DestFolder.Text = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            BrowseButton.Location = new Point(416, 73);
            BrowseButton.Size = new Size(75, 23);
            BrowseButton.Text = "Browse...";
            BrowseButton.UseVisualStyleBackColor = true;
            BrowseButton.Click += new EventHandler(BrowseButton_Click);

            SaveButton.Location = new Point(90, 110);
            SaveButton.Size = new Size(75, 23);
            SaveButton.Text = "Save";
            SaveButton.UseVisualStyleBackColor = true;
            SaveButton.Click += new EventHandler(SaveButton_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(TitleLabel);
            Controls.Add(FileNameLabel);
            Controls.Add(SaveFileName);
            Controls.Add(FolderLabel);
            Controls.Add(DestFolder);
            Controls.Add(BrowseButton);
            Controls.Add(SaveButton);
            Name = "Save";
            Size = new Size(520, 160);
            ResumeLayout(false);
            PerformLayout();

            DataContextChanged += new DataContextChangedEventHandler(Save_DataContextChanged);
        }

        ISaveViewModel ViewModel
        {
            get { return DataContext as ISaveViewModel; }
        }

        void Save_DataContextChanged(object sender)
        {
            if (ViewModel != null)
            {
                ViewModel.SaveFileName = SaveFileName;
                ViewModel.DestFolder = DestFolder;
            }
        }

        void BrowseButton_Click(object sender, EventArgs e)
        {
            ViewModel.ButtonBrowseClicked();
        }

        void SaveButton_Click(object sender, EventArgs e)
        {
            ViewModel.Save();
        }
    }
}
