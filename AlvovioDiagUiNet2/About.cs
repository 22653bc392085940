using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The About box: the tool's name and version.
    /// </summary>
    public class About : SdForm
    {
        internal Label TitleLabel;
        internal Label VersionLabel;
        internal Button OkButton;

        public About()
        {
            TitleLabel = new Label();
            VersionLabel = new Label();
            OkButton = new Button();
            SuspendLayout();

            TitleLabel.AutoSize = true;
            TitleLabel.Font = new Font(Font.FontFamily, 11F, FontStyle.Bold);
            TitleLabel.Location = new Point(16, 16);
            TitleLabel.Name = "TitleLabel";

            VersionLabel.AutoSize = true;
            VersionLabel.Location = new Point(16, 46);
            VersionLabel.Name = "VersionLabel";

            OkButton.DialogResult = DialogResult.OK;
            OkButton.Location = new Point(244, 84);
            OkButton.Name = "OkButton";
            OkButton.Size = new Size(75, 23);
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;

            AcceptButton = OkButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(336, 122);
            Controls.Add(TitleLabel);
            Controls.Add(VersionLabel);
            Controls.Add(OkButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "About";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "About";
            ResumeLayout(false);
            PerformLayout();

            if (App.Current != null)
            {
                TitleLabel.Text = App.Current.Title;
                VersionLabel.Text = "Version " + App.Current.Version;
                Text = "About " + App.Current.Title;
            }
        }
    }
}
