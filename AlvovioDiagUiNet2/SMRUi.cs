using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The window of a tool (Power Eraser, Load Point Analysis): a panel that shows the tool's
    /// current view. While a view that is not closable is shown, closing the window closes that
    /// view instead.
    /// </summary>
    public class SMRUi : SdForm
    {
        internal Panel Panel;

        public SMRUi()
        {
            Panel = new Panel();
            SuspendLayout();

            Panel.AutoScroll = true;
            Panel.Dock = DockStyle.Fill;
            Panel.Name = "Panel";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(640, 480);
            Controls.Add(Panel);
            Name = "SMRUi";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);

            Load += new EventHandler(SMRUi_Load);
            FormClosing += new FormClosingEventHandler(SMRUi_FormClosing);
        }

        SMRUiViewModel ViewModel
        {
            get { return DataContext as SMRUiViewModel; }
        }

        void SMRUi_Load(object sender, EventArgs e)
        {
            Text = ViewModel.Title;
        }

        void SMRUi_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ViewModel != null && !ViewModel.IsWindowClosable && ViewModel.CloseCurrentView != null)
            {
                e.Cancel = true;
                ViewModel.CloseCurrentView();
            }
        }
    }
}
