/*
 * Scan list control shared by three screens, with CreatedBy recording which one owns it. Setting
 * CreatedBy to LoadPointReport or SpeReport makes the control build its own report view model as
 * DataContext. ViewModel leaves DataContext to whoever set it, an SMRUiScanViewModel. The event
 * handlers then cast DataContext to the matching class, because the two view model families are
 * separate classes with same-named methods. Double-clicking a row or clicking the name link opens
 * the item's detail dialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiScan.xaml
    /// </summary>
    public partial class SMRUiScan : UserControl
    {
        public enum CreatedByType
        {
            ViewModel,
            LoadPointReport,
            SpeReport
        };

        /// <summary>
        /// Report view models are created in this change callback, so a report screen has its
        /// DataContext only once CreatedBy is assigned a value.
        /// </summary>
        public static readonly DependencyProperty CreatedByProperty =
                            DependencyProperty.Register("CreatedBy", typeof(CreatedByType), typeof(SMRUiScan),
                                new UIPropertyMetadata(new PropertyChangedCallback(SourceChangedCallback)));

        public CreatedByType CreatedBy
        {
            get { return (CreatedByType)GetValue(CreatedByProperty); }
            set { SetValue(CreatedByProperty, value); }
        }

        static void SourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SMRUiScan SMRUiScan = d as SMRUiScan;
            // Writing the same value back from inside its own change callback raises no further
            // change, because the value is unchanged.
            SMRUiScan.CreatedBy = (CreatedByType)e.NewValue;

            // CreatedByType.ViewModel takes neither branch and keeps the existing DataContext.
            if (SMRUiScan.CreatedBy == CreatedByType.LoadPointReport)
            {
                SMRUiScan.DataContext = new LpReportUiScanViewModel(SMRUiScan);
            }
            else if (SMRUiScan.CreatedBy == CreatedByType.SpeReport)
            {
                SMRUiScan.DataContext = new SpeReportUiScanViewModel(SMRUiScan);
            }
        }

        public SMRUiScan()
        {
            InitializeComponent();
        }

        void Button_Close(object sender, RoutedEventArgs e)
        {
            (DataContext as SMRUiScanViewModel).Close();
        }

        private void DockPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A ClickCount of 2 or more counts as a double-click; the panel's Tag carries the
            // row's SmrItem.
            if (e.ClickCount >= 2)
            {
                DisplayItem((sender as DockPanel).Tag as SmrItem);
            }
        }

        private void TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (DataContext as SMRUiScanViewModel).DefinitionClick();
        }

        private void FilterClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // With no CreatedBy set, the value is ViewModel, the enum's first member and the
            // type's default, so the handlers then expect an SMRUiScanViewModel.
            if (CreatedBy == CreatedByType.ViewModel)
            {
                (DataContext as SMRUiScanViewModel).FilterClick();
            }
            else
            {
                (DataContext as SMRUiScanViewModelBase).FilterClick();
            }
        }

        private void TextBlock_MouseLeftButtonUp_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DisplayItem((sender as TextBlock).Tag as SmrItem);
        }

        private void DisplayItem(SmrItem item)
        {
            // The detail dialog is told whether the item comes from an SPE list.
            new SMRUiScanInfoViewModel(item, IsSpe()).ShowDialog();
        }

        private bool IsSpe()
        {
            // Every owner except LoadPointReport counts as SPE, including the plain ViewModel
            // screen.
            if (CreatedBy == CreatedByType.LoadPointReport)
            {
                return false;
            }

            return true;
        }

        void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (CreatedBy == CreatedByType.ViewModel)
            {
                (DataContext as SMRUiScanViewModel).AllRiskCheckClicked((sender as CheckBox).IsChecked.Value);
            }
            else
            {
                (DataContext as SMRUiScanViewModelBase).AllRiskCheckClicked((sender as CheckBox).IsChecked.Value);
            }
        }

        private void CheckBox_ForSmr(object sender, RoutedEventArgs e)
        {
            // Each row checkbox click re-raises AreAnyItemsChecked so its binding is re-read.
            if (CreatedBy == CreatedByType.ViewModel)
            {
                (DataContext as SMRUiScanViewModel).SmrItemCheck();
            }
            else
            {
                (DataContext as SMRUiScanViewModelBase).SmrItemCheck();
            }
        }

        private void Button_Copy(object sender, RoutedEventArgs e)
        {
            if (CreatedBy == CreatedByType.ViewModel)
            {
                (DataContext as SMRUiScanViewModel).ButtonCopy();
            }
            else
            {
                (DataContext as SMRUiScanViewModelBase).ButtonCopy();
            }
        }

        /// <summary>
        /// Removal exists only on the scan view model; report screens do not show the button.
        /// </summary>
        private void Button_Remove(object sender, RoutedEventArgs e)
        {
            (DataContext as SMRUiScanViewModel).ButtonRemove();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the load-point report reloads on becoming visible, and Display then reuses the
            // cached list when one exists.
            if (CreatedBy == CreatedByType.LoadPointReport && Visibility == Visibility.Visible)
            {
                (DataContext as SMRUiScanViewModelBase).Display();
            }
        }
    }
}
