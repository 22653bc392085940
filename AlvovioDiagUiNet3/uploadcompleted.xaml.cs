/*
 * Dialog window that creates its UploadCompletedViewModel in the constructor without keeping a
 * reference to it. The ViewModel property finds it again through DataContext and returns null if
 * DataContext holds anything else.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for UploadCompleted.xaml
    /// </summary>
    public partial class UploadCompleted : Window
    {
        public UploadCompleted()
        {
            InitializeComponent();
            new UploadCompletedViewModel(this);
        }

        internal UploadCompletedViewModel ViewModel
        {
            get
            {
                return this.DataContext as UploadCompletedViewModel;
            }
        }
    }
}
