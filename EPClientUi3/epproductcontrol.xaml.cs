/*
 * Code-behind for a user control that gets an EpDebugModel through its Source dependency property.
 * Every change of Source installs a new EpProductControlViewModel as DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Interaction logic for EpProductControl.xaml
    /// </summary>
    public partial class EpProductControl : UserControl
    {
        /// <summary>
        /// Registered with a change callback, so a Source set by a binding also creates the view
        /// model.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(EpDebugModel), typeof(EpProductControl), new UIPropertyMetadata(new PropertyChangedCallback(SourceChangedCallback)));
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
            EpProductControl epDebug = d as EpProductControl;
            epDebug.Source = (EpDebugModel)e.NewValue;
            // The view model reads Source.EpProductControlModel in its constructor, so Source and
            // that model must be non-null here.
            epDebug.DataContext = new EpProductControlViewModel(epDebug);
        }

        public EpProductControl()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

    }


}
