using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The wizard page that lists the products to scan.
    /// </summary>
    public class PageProduct : SdUserControl
    {
        internal DataGridView DataGridView;

        public PageProduct()
        {
            DataGridView = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(DataGridView)).BeginInit();
            SuspendLayout();

            DataGridView.AllowUserToAddRows = false;
            DataGridView.AllowUserToDeleteRows = false;
            DataGridView.Dock = DockStyle.Fill;
            DataGridView.Name = "DataGridView";
            DataGridView.RowHeadersVisible = false;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(DataGridView);
            Name = "PageProduct";
            Size = new Size(540, 380);
            ((System.ComponentModel.ISupportInitialize)(DataGridView)).EndInit();
            ResumeLayout(false);

            DataContextChanged += new DataContextChangedEventHandler(PageProduct_DataContextChanged);
        }

        void PageProduct_DataContextChanged(object sender)
        {
            PageProductViewModel pageProductViewModel = DataContext as PageProductViewModel;
            if (pageProductViewModel != null)
            {
                pageProductViewModel.DataGridView = DataGridView;
            }
        }
    }
}
