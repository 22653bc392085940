/*
 * The control only loads its markup, and LoadPointExViewModel shows either its LpaRepDb or its
 * LpaNoRepDb element.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System.Windows;
    using System.Windows.Controls;

    using Framework;
    using Os;
    
    /// <summary>
    /// Interaction logic for LoadPointEx.xaml
    /// </summary>
    public partial class LoadPointEx : UserControl {
        public LoadPointEx() {
            InitializeComponent();
        }
    }
}
