/*
 * Code-behind for a user control that receives an EpDebugModel through the Source dependency
 * property. On each change of Source it installs a new EpWppViewModel as DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Interaction logic for EpWpp.xaml
    /// </summary>
    public partial class EpWpp : UserControl
    {
        /// <summary>
        /// Registered with a change callback, so any Source assignment rebuilds the view model.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(EpDebugModel), typeof(EpWpp), new UIPropertyMetadata(new PropertyChangedCallback(SourceChangedCallback)));
        public EpDebugModel Source
        {
            get
            {
                return (EpDebugModel)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        private static void SourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EpWpp epDebug = d as EpWpp;
            epDebug.Source = (EpDebugModel)e.NewValue;
            // EpWppViewModel reads Source.EpWPPModel in its constructor, so Source must be
            // non-null when this runs.
            epDebug.DataContext = new EpWppViewModel(epDebug);
        }

        public EpWpp()
        {
            InitializeComponent();
        }

        private void ComboBoxItem_Selected(object sender, RoutedEventArgs e)
        {
        }

        private void ComboBoxItem_Unselected(object sender, RoutedEventArgs e)
        {
        }

    }


}
