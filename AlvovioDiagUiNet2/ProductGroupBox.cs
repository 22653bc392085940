using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// A titled group of product check boxes.
    /// </summary>
    public class ProductGroupBox : SdUserControl
    {
        internal GroupBox GroupBox;
        internal FlowLayoutPanel FlowLayoutPanel;

        public ProductGroupBox()
        {
            GroupBox = new GroupBox();
            FlowLayoutPanel = new FlowLayoutPanel();
            GroupBox.SuspendLayout();
            SuspendLayout();

            FlowLayoutPanel.AutoScroll = true;
            FlowLayoutPanel.Dock = DockStyle.Fill;
            FlowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            FlowLayoutPanel.WrapContents = false;
            FlowLayoutPanel.Name = "FlowLayoutPanel";

            GroupBox.Controls.Add(FlowLayoutPanel);
            GroupBox.Dock = DockStyle.Fill;
            GroupBox.Name = "GroupBox";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(GroupBox);
            Name = "ProductGroupBox";
            Size = new Size(240, 200);
            GroupBox.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
