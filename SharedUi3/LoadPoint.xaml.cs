/*
 * The control only loads its markup, and LoadPointViewModel toggles its SMRUiScan and LpaNoRepDb
 * elements.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System.Windows;
    using System.Windows.Controls;

    using Framework;
    using Os;
    
    /// <summary>
    /// Interaction logic for LoadPoint.xaml
    /// </summary>
    public partial class LoadPoint : UserControl {
        public LoadPoint() {
            InitializeComponent();
        }
    }
}
