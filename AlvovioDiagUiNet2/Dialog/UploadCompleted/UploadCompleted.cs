using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2.Dialog.UploadCompleted
{
    /// <summary>
    /// Tells the user where the report was uploaded to.
    /// </summary>
    public class UploadCompleted : SdForm
    {
        internal Label MessageLabel;
        internal TextBox LocationBox;
        internal Button OkButton;

        public UploadCompleted()
            : this(false)
        {
        }

        /// <summary>
        /// With isModal the dialog has no taskbar entry and centers on its owner.
        /// </summary>
        public UploadCompleted(bool isModal)
        {
            MessageLabel = new Label();
            LocationBox = new TextBox();
            OkButton = new Button();
            SuspendLayout();

            MessageLabel.AutoSize = true;
            MessageLabel.Location = new Point(12, 12);
            MessageLabel.Text = "The report was uploaded to:";

            LocationBox.Location = new Point(12, 32);
            LocationBox.ReadOnly = true;
            LocationBox.Size = new Size(380, 20);

            OkButton.DialogResult = DialogResult.OK;
            OkButton.Location = new Point(317, 64);
            OkButton.Size = new Size(75, 23);
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;

            AcceptButton = OkButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(404, 99);
            Controls.Add(MessageLabel);
            Controls.Add(LocationBox);
            Controls.Add(OkButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UploadCompleted";
            ShowInTaskbar = !isModal;
            StartPosition = isModal ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            Text = "Upload Completed";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Where the report went.
        /// </summary>
        public string LocationText
        {
            get { return LocationBox.Text; }
            set { LocationBox.Text = value; }
        }
    }
}
