/*
 * A fixed-size modal dialog that collects one path, typed or browsed, and passes it trimmed to the
 * view model it gets from DataContext. On Load, the title is set from the view model's IsDir.
 * Browse hands off to the view model, which writes its pick back into txtDestination. OK turns
 * down blank text, and otherwise stores Destination and closes the dialog. Browse and OK need
 * DataContext to be an AddFileViewModel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Picks a file or folder to add: the path can be typed or browsed to. OK hands the path to
    /// the view model as its Destination.
    /// </summary>
    public class AddFile : SdForm
    {
        internal Label DestinationLabel;
        /// <summary>
        /// Internal so that the view model's Browse can write the chosen path straight into this
        /// box.
        /// </summary>
        internal TextBox txtDestination;
        internal Button BrowseButton;
        internal Button OkButton;
        internal Button CancelButtonControl;

        public AddFile()
        {
            DestinationLabel = new Label();
            txtDestination = new TextBox();
            BrowseButton = new Button();
            OkButton = new Button();
            CancelButtonControl = new Button();
            // Paired with ResumeLayout and PerformLayout at the end, so layout runs once after
            // every control is set up.
            SuspendLayout();

            DestinationLabel.AutoSize = true;
            DestinationLabel.Location = new Point(12, 12);
            DestinationLabel.Text = "Path:";

            txtDestination.Location = new Point(12, 30);
            txtDestination.Name = "txtDestination";
            txtDestination.Size = new Size(330, 20);

            BrowseButton.Location = new Point(348, 28);
            BrowseButton.Size = new Size(75, 23);
            BrowseButton.Text = "Browse...";
            BrowseButton.UseVisualStyleBackColor = true;
            BrowseButton.Click += new EventHandler(BrowseButton_Click);

            OkButton.Location = new Point(267, 64);
            OkButton.Size = new Size(75, 23);
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;
            OkButton.Click += new EventHandler(OkButton_Click);

            // This button closes the modal dialog with its DialogResult and needs no handler. OK
            // has no DialogResult, so its handler can keep the dialog open.
            CancelButtonControl.DialogResult = DialogResult.Cancel;
            CancelButtonControl.Location = new Point(348, 64);
            CancelButtonControl.Size = new Size(75, 23);
            CancelButtonControl.Text = "Cancel";
            CancelButtonControl.UseVisualStyleBackColor = true;

            // Enter triggers OkButton_Click, so pressing Enter on a blank path does nothing.
            // Escape acts as Cancel.
            AcceptButton = OkButton;
            CancelButton = CancelButtonControl;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(436, 99);
            Controls.Add(DestinationLabel);
            Controls.Add(txtDestination);
            Controls.Add(BrowseButton);
            Controls.Add(OkButton);
            Controls.Add(CancelButtonControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddFile";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Add";
            ResumeLayout(false);
            PerformLayout();

            Load += new EventHandler(AddFile_Load);
        }

        AddFileViewModel ViewModel
        {
            // The as cast gives null when DataContext is unset or of another type. Only Load
            // checks for null.
            get { return DataContext as AddFileViewModel; }
        }

        void AddFile_Load(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                Text = ViewModel.IsDir ? "Add Folder" : "Add File";
            }
        }

        void BrowseButton_Click(object sender, EventArgs e)
        {
            ViewModel.Browse();
        }

        /// <summary>
        /// An empty path is no answer; the dialog stays open.
        /// </summary>
        void OkButton_Click(object sender, EventArgs e)
        {
            // Text that is only whitespace counts as empty: "   " trims to "".
            if (string.IsNullOrEmpty(txtDestination.Text.Trim()))
            {
                return;
            }
            // The stored path is trimmed, so " C:\a " becomes "C:\a". Setting DialogResult then
            // closes the modal form.
            ViewModel.Destination = txtDestination.Text.Trim();
            DialogResult = DialogResult.OK;
        }
    }
}
