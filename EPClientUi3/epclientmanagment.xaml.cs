/*
 * Code-behind for a user control that receives an EpDebugModel through its Source dependency
 * property. Each time Source changes, it installs a new EpClientManagmentViewModel as DataContext.
 * A preview text handler lets only digit input reach a text box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Interaction logic for EpClientManagment.xaml
    /// </summary>
    public partial class EpClientManagment : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Registered with SourceChangedCallback, so Source set from code and Source set from a
        /// binding both rebuild the view model.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(EpDebugModel), typeof(EpClientManagment), new UIPropertyMetadata(new PropertyChangedCallback(SourceChangedCallback))); 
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
            EpClientManagment epDebug = d as EpClientManagment;
            epDebug.Source = (EpDebugModel)e.NewValue;
            // The view model reads Source in its constructor, so Source must already hold a
            // non-null model when this runs.
            epDebug.DataContext = new EpClientManagmentViewModel(epDebug);
        }
        public EpClientManagment()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks the whole input handled at the first non-digit, so "12a" is rejected entirely
        /// while "123" passes; char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            for (int x = 0; x < e.Text.Length; x++)
            {
                char inputChar = e.Text[x];
                if (!(char.IsDigit(inputChar)))
                {
                    e.Handled = true;
                    break;
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
