/*
 * Fills a one-column table with scan options: a full-support product scan checkbox, then either
 * two tool checkboxes when SMR is supported or a translated notice when it is not. Clicks make the
 * checkboxes mutually exclusive among enabled boxes and raise StartButtonStatus with whether any
 * enabled box is checked. When the product selection changes, each product scan checkbox is
 * enabled or disabled for its category. EnableScans then turns the checked options into database
 * scan settings or tool displays. TopPanel and Panel must be assigned before Created runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using CategoryType = Alvovio.Diag.Tables.SdProdScanTbl.CategoryType;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Help;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2
{
    // ProductScanViewModel<ProductScan>
    internal class ProductScanViewModel : UserControlViewModel<ProductScan>
    {
        /// <summary>
        /// The EnableScans method in this class returns only NoScan or ForSupport.
        /// </summary>
        internal enum ScanType
        {
            NoScan,
            ForSupport,
            SPE,
            LPA,
        };
        internal delegate void StartButtonEventHandler(bool isStartButtonEnabled);
        /// <summary>
        /// Raised with true when at least one checkbox in Panel is checked, so subscribers can
        /// enable or disable the start button.
        /// </summary>
        internal event StartButtonEventHandler StartButtonStatus;

        /// <summary>
        /// Universal ProductScan
        /// </summary>
        internal Panel TopPanel;
        /// <summary>
        /// Gets one AddToChecked call per checked product each time a category is enabled in
        /// EnableScans.
        /// </summary>
        internal UiProductScans uiProductScan = new UiProductScans();
        internal TableLayoutPanel Panel;

        /// <summary>
        /// Starts at TopPanel.Height + 2 and grows only by product scan checkbox heights. For
        /// example, a 30-pixel top panel and one 17-pixel checkbox give 49. Tool checkboxes and the
        /// notice add nothing.
        /// </summary>
        internal int ProductScanHeight { get; private set; }

        internal ProductScanViewModel(ProductScan productScan) : base(productScan)
        {
            Loaded += ProductScanViewModel_Loaded;
        }

        private void ProductScanViewModel_Loaded(object sender, object eventArgs)
        {
            SdMessageBox.Show("ProductScanViewModel_Loaded");
        }

        internal void Created()
        {
            // The height is computed before any checkbox is added, because AddProductScanCheckBox
            // adds to it.
            ProductScanHeight = TopPanel.Height + 2;

            SetTableLayoutPanel();

            // The cast assumes the current AppUi is an AppUi1. Otherwise the member access throws.
            if (AppUi.Current != null)
            {
                (AppUi.Current as AppUi1).ProductsViewUi.ProductSelectionChanged += new System.EventHandler(ProductsViewUi_ProductSelectionChanged);
            }

            // Each added control takes the next table row, giving rows 0 to 2 when SMR is
            // supported, or rows 0 and 1 when it is not.
            int row = 0;
            AddProductScanCheckBox(new ProductScanCheckBox(CategoryType.ForSupport, "Full data collection for support"), row++);

            if (SmrScanBase.IsSMRSupported())
            {
                AddToolCheckbox(new ToolCheckBox(new SPEToolModel(), "Alvovio Power Eraser"), row++);
                AddToolCheckbox(new ToolCheckBox(new LPAToolModel(), "Load Point Analysis"), row++);
            }
            else
            {
                // Looks up the system record for the execution directory so the not-supported
                // message can name the system. The text is then translated to the current ISO
                // language. Both databases are disposed afterwards.
                using (var db = App.Current.Sdb.OpenDb())
                {
                    var system = SdSystem.Lookup(db, App.Current.ExecutionDir);

                    LtStringEx ltStringEx = new LtStringEx("SMRNotSupported_LT", system.Name);
                    using (var dbLang = App.Current.OpenDbLang(App.TranslationContext.Gui))
                    {
                        ltStringEx.SetTranslation(App.Current.Iso, dbLang);
                        AddNotification(ltStringEx.Text, row++);
                    }
                }
            }

            // Pre-checks the full-support option, but only if it is enabled.
            CheckFullScanCheck();
        }

        private void SetTableLayoutPanel()
        {
        }

        private void AddProductScanCheckBox(ProductScanCheckBox productScanCheckBox, int row)
        {
            if (Panel.Controls.Count > 0)
            {
                Control control = Panel.Controls[Panel.Controls.Count - 1];
                System.Drawing.Point controlPoint = new System.Drawing.Point(0, control.Location.Y + control.Height);
            }

            // Every option shares the exclusive click handler, so checking one unchecks the
            // others.
            productScanCheckBox.Click += new System.EventHandler(exclusiveCheckBox_Click);
            Panel.Controls.Add(productScanCheckBox, 0, row);

            // Only product scan checkboxes contribute to ProductScanHeight.
            ProductScanHeight += productScanCheckBox.Height;
        }

        private void AddToolCheckbox(ToolCheckBox toolCheckBox, int row)
        {
            if (Panel.Controls.Count > 0)
            {
                Control control = Panel.Controls[Panel.Controls.Count - 1];
                System.Drawing.Point controlPoint = new System.Drawing.Point(0, control.Location.Y + control.Height);
            }

            toolCheckBox.Click += new System.EventHandler(exclusiveCheckBox_Click);
            Panel.Controls.Add(toolCheckBox, 0, row);
        }

        private void AddNotification(string text, int row)
        {
            var label = new WrappingLabel()
            {
                Text = text,
                AutoSize = false,
                Dock = DockStyle.Fill,
                Margin = new System.Windows.Forms.Padding(10, 0, 0, 0)
            };

            // The label fills its cell, and WrappingLabel grows its height to fit the wrapped text
            // when it paints.
            Panel.Controls.Add(label, 0, row);

            (this.Control as ProductScan).PerformLayout();
        }

        /// <summary>
        /// ORs across every CheckBox in Panel, counting only boxes that are both checked and
        /// enabled. A checked but disabled box gives false.
        /// </summary>
        private void productScanCheckBox_Click(object sender, System.EventArgs e)
        {
            bool allowed = false;

            foreach (Control control in Panel.Controls)
            {
                CheckBox checkBox = control as CheckBox;
                if (checkBox != null)
                {
                    allowed = allowed || (checkBox.Checked && checkBox.Enabled);
                }
            }

            OnStartButtonStatus(allowed);
        }

        /// <summary>
        /// When the clicked box is now checked, every other enabled checkbox is cleared, while
        /// disabled ones keep their state. Unchecking a box changes nothing else. The start button
        /// status is recomputed in both cases.
        /// </summary>
        private void exclusiveCheckBox_Click(object sender, System.EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.Checked)
            {
                // clear any other checkbox
                foreach (Control control in Panel.Controls)
                {
                    CheckBox otherCheckBox = control as CheckBox;
                    // Reference comparison keeps the clicked box from clearing itself.
                    if (otherCheckBox != null && !object.ReferenceEquals(sender, otherCheckBox) && otherCheckBox.Enabled)
                    {
                        otherCheckBox.Checked = false;
                    }
                }
            }

            productScanCheckBox_Click(sender, e);
        }

        /// <summary>
        /// Applies AppUi.Current.IsScanEnabled to each product scan checkbox and unchecks disabled
        /// ones so they cannot start a scan. Tool checkboxes are left untouched and do not count
        /// toward the result.
        /// </summary>
        void SetEnabled()
        {
            bool allowed = false;

            foreach (Control control in Panel.Controls)
            {
                ProductScanCheckBox productScanCheckBox = control as ProductScanCheckBox;
                if (productScanCheckBox != null)
                {
                    productScanCheckBox.Enabled = AppUi.Current.IsScanEnabled(productScanCheckBox.CategoryType);
                    if (productScanCheckBox.Enabled)
                    {
                        allowed = allowed || productScanCheckBox.Checked;
                    }
                    else
                    {
                        productScanCheckBox.Checked = false;
                    }
                }
            }
            OnStartButtonStatus(allowed);
        }

        private void ProductsViewUi_ProductSelectionChanged(object sender, System.EventArgs e)
        {
            var SelectedProductList = (AppUi.Current as AppUi1).ProductsViewUi.SelectedProductList;
            SetEnabled();
        }

        void OnStartButtonStatus(bool isEnabled)
        {
            // Skips raising the event when nothing has subscribed.
            if (StartButtonStatus != null)
            {
                StartButtonStatus(isEnabled);
            }
        }

        /// <summary>
        /// Walks Panel in table order and acts on each checked, enabled option, sharing one
        /// database connection. It returns ForSupport if any product scan box was acted on, and
        /// NoScan otherwise. Tool boxes are displayed but do not change the result.
        /// </summary>
        internal ScanType EnableScans()
        {
            ScanType scanType = ScanType.NoScan;

            CheckAllIfForSupport();

            using (var db = App.Current.Sdb.OpenDb())
            {
                foreach (Control control in Panel.Controls)
                {
                    SdCheckBox sdCheckBox = control as SdCheckBox;

                    if (sdCheckBox != null)
                    {
                        if (sdCheckBox.Checked && sdCheckBox.Enabled)
                        {
                            if (sdCheckBox is ProductScanCheckBox)
                            {
                                // Product Scan
                                // If the categoryTpe is for support, enable the device and safety net categories, too

                               if ((sdCheckBox as ProductScanCheckBox).CategoryType == CategoryType.ForSupport)
                                {
                                    // Full support also enables the device and safety net
                                    // category, before the ForSupport category itself.
                                    EnableScans(db, CategoryType.DeviceAndSafetyNet);
                                }

                                EnableScans(db, (sdCheckBox as ProductScanCheckBox).CategoryType);

                                // The custom file collector is enabled only when its script loads.
                                if (CustomFileItem.LoadCustomFileScript())
                                {
                                    CustomFileItem.EnableCollector();
                                }

                                scanType = ScanType.ForSupport;
                            }
                            else if (sdCheckBox is ToolCheckBox)
                            {
                                // Tools
                                DisplayTool((sdCheckBox as ToolCheckBox).tool);
                                (sdCheckBox as ToolCheckBox).UpdateToolStatus();
                            }
                        }
                    }
                }
            }

            return scanType;
        }

        /// <summary>
        /// Chooses buttons from the tool's result. Ready or Exception adds Start and Back, Running
        /// adds Result and Back, and Wait or Reboot shuts the app down. Any other result does
        /// nothing.
        /// </summary>
        internal void DisplayTool(ToolModel toolModel)
        {
            FinalResultType finalResultType = toolModel.Display();

            switch (finalResultType)
            {
                case FinalResultType.Ready:
                case FinalResultType.Exception:
                    BrileRoUi2.Current.AddButton(AppUi.Button.Start);
                    BrileRoUi2.Current.AddButton(AppUi.Button.Back);
                    break;
                case FinalResultType.Running:
                    BrileRoUi2.Current.AddButton(AppUi.Button.Result);
                    BrileRoUi2.Current.AddButton(AppUi.Button.Back);
                    break;
                case FinalResultType.Wait:
                    AppUi.Current.Shutdown();
                    break;
                case FinalResultType.Reboot:
                    AppUi.Current.Shutdown();
                    break;
                default:
                    break;
            }
        }

        void CheckAllIfForSupport()
        {
        }

        /// <summary>
        /// Collects the short names of checked products from the selected product list and records
        /// the category once per checked product. The list is passed to EnableProductScans even
        /// when it is empty.
        /// </summary>
        void EnableScans(Framework.Db db, CategoryType categoryType)
        {
            List<string> productNames = new List<string>();
            foreach (Product p in (AppUi.Current as AppUi1).ProductsViewUi.SelectedProductList)
            {
                if (p.IsChecked)
                {
                    productNames.Add(p.ShortName);
                    uiProductScan.AddToChecked(categoryType);
                }
            }
            SdProdScan.EnableProductScans(db, categoryType, productNames, null);
        }

        /// <summary>
        /// Checks only the first enabled HealthCheck box. The break stops the search there.
        /// </summary>
        void CheckHealthCheck()
        {
            foreach (Control control in Panel.Controls)
            {
                ProductScanCheckBox productScanCheckBox = control as ProductScanCheckBox;
                if (productScanCheckBox != null &&
                    productScanCheckBox.Enabled &&
                    productScanCheckBox.CategoryType == CategoryType.HealthCheck)
                {
                    productScanCheckBox.Checked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Checks only the first enabled ForSupport box. Disabled boxes are skipped, so nothing is
        /// pre-checked if the option is disabled.
        /// </summary>
        void CheckFullScanCheck()
        {
            foreach (Control control in Panel.Controls)
            {
                ProductScanCheckBox productScanCheckBox = control as ProductScanCheckBox;
                if (productScanCheckBox != null &&
                    productScanCheckBox.Enabled &&
                    productScanCheckBox.CategoryType == CategoryType.ForSupport)
                {
                    productScanCheckBox.Checked = true;
                    break;
                }
            }
        }
    }
}
