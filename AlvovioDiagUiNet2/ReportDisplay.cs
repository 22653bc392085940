/*
 * Hosts a designer-built, top-docked, top-down flow panel and listens for its data context
 * changing.
 */
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    public partial class ReportDisplay : SdUserControl
    {
        public ReportDisplay()
        {
            InitializeComponent();

            DataContextChanged += new DataContextChangedEventHandler(ReportDisplay_DataContextChanged);
        }

        private void ReportDisplay_DataContextChanged(object sender)
        {
        }
    }
}
