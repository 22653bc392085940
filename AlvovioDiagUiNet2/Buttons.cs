using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The bar of menu buttons; its view model fills it with a button per menu button.
    /// </summary>
    public class Buttons : SdUserControl
    {
        internal FlowLayoutPanel FlowLayoutPanel;

        public Buttons()
        {
            FlowLayoutPanel = new FlowLayoutPanel();
            SuspendLayout();

            FlowLayoutPanel.Dock = DockStyle.Fill;
            FlowLayoutPanel.FlowDirection = FlowDirection.LeftToRight;
            FlowLayoutPanel.WrapContents = false;
            FlowLayoutPanel.Name = "FlowLayoutPanel";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(FlowLayoutPanel);
            Name = "Buttons";
            Size = new Size(600, 64);
            ResumeLayout(false);

            ButtonsViewModel buttonsViewModel = new ButtonsViewModel(this);
            buttonsViewModel.FlowLayoutPanel = FlowLayoutPanel;
            buttonsViewModel.Created();
        }
    }
}
