using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Tells the user the computer restarts to finish the tool's work.
    /// </summary>
    public class SMRUiRebooting : SdUserControl
    {
        internal Label MessageLabel;
        internal Button OkButton;

        public SMRUiRebooting()
        {
            MessageLabel = new Label();
            OkButton = new Button();
            SuspendLayout();

            MessageLabel.Location = new Point(12, 12);
            MessageLabel.Size = new Size(420, 60);
            MessageLabel.Text = "The computer must restart to finish. Save your work and close your programs; " +
                "the computer restarts when you click OK and the tool goes on after the restart.";

            OkButton.Location = new Point(357, 80);
            OkButton.Size = new Size(75, 23);
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;
            OkButton.Click += new EventHandler(OkButton_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(MessageLabel);
            Controls.Add(OkButton);
            Name = "SMRUiRebooting";
            Size = new Size(444, 116);
            ResumeLayout(false);
        }

        void OkButton_Click(object sender, EventArgs e)
        {
            (DataContext as SMRUiRebootingViewModel).Ok();
        }
    }

    /// <summary>
    /// The last view of a tool that restarts the computer: OK closes the tool's window.
    /// </summary>
    internal class SMRUiRebootingViewModel : UserControlViewModel<SMRUiRebooting>
    {
        readonly SMRUiViewModel _SMRUiViewModel;

        internal SMRUiRebootingViewModel(SMRUiViewModel sMRUiViewModel)
        {
            _SMRUiViewModel = sMRUiViewModel;
        }

        internal void Ok()
        {
            _SMRUiViewModel.Exit();
        }
    }
}
