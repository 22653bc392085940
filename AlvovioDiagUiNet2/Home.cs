using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The home page: the choice of scan for the checked products and the button that starts it.
    /// A scan for support lets the products add their options first, then runs in the scanning
    /// window.
    /// </summary>
    public class Home : SdUserControl
    {
        internal Label TitleLabel;
        internal ProductScan ProductScan;
        internal Button StartButton;

        public Home()
        {
            TitleLabel = new Label();
            ProductScan = new ProductScan();
            StartButton = new Button();
            SuspendLayout();

            TitleLabel.AutoSize = true;
            TitleLabel.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            TitleLabel.Location = new Point(12, 12);
            TitleLabel.Name = "TitleLabel";
            TitleLabel.Text = "Alvovio Diagnostic Tool";

            ProductScan.Location = new Point(12, 44);
            ProductScan.Name = "ProductScan";
            ProductScan.Width = 420;

            StartButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            StartButton.Enabled = false;
            StartButton.Name = "StartButton";
            StartButton.Size = new Size(100, 28);
            StartButton.Text = "Start";
            StartButton.UseVisualStyleBackColor = true;
            StartButton.Click += new EventHandler(StartButton_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(TitleLabel);
            Controls.Add(ProductScan);
            Controls.Add(StartButton);
            Name = "Home";
            Size = new Size(600, 400);
            ResumeLayout(false);
            PerformLayout();

            ProductScan.SizeChanged += new EventHandler(ProductScan_SizeChanged);
            PlaceStartButton();

            ProductScanViewModel productScanViewModel = ProductScanViewModel;
            if (productScanViewModel != null)
            {
                productScanViewModel.StartButtonStatus += new ProductScanViewModel.StartButtonEventHandler(ProductScanViewModel_StartButtonStatus);
                StartButton.Enabled = HasCheckedBox(productScanViewModel);
            }
        }

        ProductScanViewModel ProductScanViewModel
        {
            get { return ProductScan.DataContext as ProductScanViewModel; }
        }

        static bool HasCheckedBox(ProductScanViewModel productScanViewModel)
        {
            foreach (Control control in productScanViewModel.Panel.Controls)
            {
                CheckBox checkBox = control as CheckBox;
                if (checkBox != null && checkBox.Checked && checkBox.Enabled)
                {
                    return true;
                }
            }
            return false;
        }

        void ProductScan_SizeChanged(object sender, EventArgs e)
        {
            PlaceStartButton();
        }

        void PlaceStartButton()
        {
            StartButton.Location = new Point(ProductScan.Left + 10, ProductScan.Bottom + 12);
        }

        void ProductScanViewModel_StartButtonStatus(bool isStartButtonEnabled)
        {
            StartButton.Enabled = isStartButtonEnabled;
        }

        /// <summary>
        /// Enables the checked scans; a scan for support first lets the products add their scan
        /// options (shown when there are any), then runs.
        /// </summary>
        void StartButton_Click(object sender, EventArgs e)
        {
            ProductScanViewModel productScanViewModel = ProductScanViewModel;
            if (productScanViewModel.EnableScans() != ProductScanViewModel.ScanType.ForSupport)
            {
                return;
            }

            Scan(productScanViewModel.uiProductScan);
        }

        /// <summary>
        /// Runs the enabled scans in the scanning window, after the products' scan options (shown
        /// when there are any); false when the options were canceled. The wizard scans the same way.
        /// </summary>
        internal static bool Scan(UiProductScans uiProductScan)
        {
            AppUi.Current.OnDisplayUiExt(AppUi.DotNet.Load_2_0, uiProductScan);
            if (AppUi.Current.ScanUiExtList.Count > 0)
            {
                ScanOptionViewModel scanOptionViewModel = new ScanOptionViewModel(uiProductScan);
                scanOptionViewModel.ShowDialog();
                if (scanOptionViewModel.IsCanceled)
                {
                    return false;
                }
            }

            new ScanningViewModel().ShowDialog();
            return true;
        }
    }
}
