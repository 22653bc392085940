using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The choice of what to scan: a heading and a table its view model fills with the scan and
    /// tool check boxes.
    /// </summary>
    public class ProductScan : SdUserControl
    {
        internal Panel TopPanel;
        internal Label TopLabel;
        internal TableLayoutPanel Panel;

        public ProductScan()
        {
            TopPanel = new Panel();
            TopLabel = new Label();
            Panel = new TableLayoutPanel();
            TopPanel.SuspendLayout();
            SuspendLayout();

            TopLabel.AutoSize = true;
            TopLabel.Font = new Font(Font, FontStyle.Bold);
            TopLabel.Location = new Point(3, 6);
            TopLabel.Name = "TopLabel";
            TopLabel.Text = "Select the scan to run";

            TopPanel.Controls.Add(TopLabel);
            TopPanel.Dock = DockStyle.Top;
            TopPanel.Name = "TopPanel";
            TopPanel.Size = new Size(400, 26);

            Panel.AutoSize = true;
            Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Panel.ColumnCount = 1;
            Panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Panel.Dock = DockStyle.Top;
            Panel.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
            Panel.Name = "Panel";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(Panel);
            Controls.Add(TopPanel);
            Name = "ProductScan";
            Size = new Size(400, 120);
            TopPanel.ResumeLayout(false);
            TopPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

            if (AppUi.Current == null)
            {
                return;
            }

            ProductScanViewModel productScanViewModel = new ProductScanViewModel(this);
            productScanViewModel.TopPanel = TopPanel;
            productScanViewModel.Panel = Panel;
            productScanViewModel.Created();
        }
    }
}
