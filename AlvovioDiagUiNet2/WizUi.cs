using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The wizard window: the list of pages on the left, the page's title and the page itself on
    /// the right, and Back, Next and Cancel below.
    /// </summary>
    public class WizUi : SdForm
    {
        internal FlowLayoutPanel WizSidePanel;
        internal Label PageTitle;
        internal Panel WizPanel;
        internal Panel ButtonPanel;
        internal Button ButtonCancel;
        internal Button ButtonNext;
        internal Button ButtonPrevious;

        public WizUi()
        {
            WizSidePanel = new FlowLayoutPanel();
            PageTitle = new Label();
            WizPanel = new Panel();
            ButtonPanel = new Panel();
            ButtonCancel = new Button();
            ButtonNext = new Button();
            ButtonPrevious = new Button();
            ButtonPanel.SuspendLayout();
            SuspendLayout();

            WizSidePanel.BackColor = SystemColors.ControlLight;
            WizSidePanel.Dock = DockStyle.Left;
            WizSidePanel.FlowDirection = FlowDirection.TopDown;
            WizSidePanel.Padding = new Padding(8);
            WizSidePanel.Size = new Size(160, 480);
            WizSidePanel.WrapContents = false;

            PageTitle.Dock = DockStyle.Top;
            PageTitle.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            PageTitle.Padding = new Padding(8, 8, 0, 0);
            PageTitle.Size = new Size(560, 36);

            WizPanel.Dock = DockStyle.Fill;

            ButtonPrevious.Location = new Point(318, 10);
            ButtonPrevious.Size = new Size(75, 23);
            ButtonPrevious.UseVisualStyleBackColor = true;

            ButtonNext.Location = new Point(399, 10);
            ButtonNext.Size = new Size(75, 23);
            ButtonNext.UseVisualStyleBackColor = true;

            ButtonCancel.Location = new Point(480, 10);
            ButtonCancel.Size = new Size(75, 23);
            ButtonCancel.UseVisualStyleBackColor = true;

            ButtonPanel.Controls.Add(ButtonPrevious);
            ButtonPanel.Controls.Add(ButtonNext);
            ButtonPanel.Controls.Add(ButtonCancel);
            ButtonPanel.Dock = DockStyle.Bottom;
            ButtonPanel.Size = new Size(560, 44);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(720, 480);
            Controls.Add(WizPanel);
            Controls.Add(PageTitle);
            Controls.Add(ButtonPanel);
            Controls.Add(WizSidePanel);
            Name = "WizUi";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Alvovio Diagnostic Tool";
            ButtonPanel.ResumeLayout(false);
            ResumeLayout(false);

            DataContextChanged += new DataContextChangedEventHandler(WizUi_DataContextChanged);
        }

        void WizUi_DataContextChanged(object sender)
        {
            WizUiViewModel wizUiViewModel = DataContext as WizUiViewModel;
            if (wizUiViewModel != null)
            {
                wizUiViewModel.WizSidePanel = WizSidePanel;
                wizUiViewModel.PageTitle = PageTitle;
                wizUiViewModel.WizPanel = WizPanel;
                wizUiViewModel.ButtonCancel = ButtonCancel;
                wizUiViewModel.ButtonNext = ButtonNext;
                wizUiViewModel.ButtonPrevious = ButtonPrevious;
            }
        }
    }
}
