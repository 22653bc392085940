/*
 * Code-behind for a user control that takes an EpDebugModel through the Source dependency
 * property. Each change of Source replaces the DataContext with a new EpGeneralViewModel, which
 * builds the titled value list. A text handler blocks non-digit input.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Interaction logic for EpGeneral.xaml
    /// </summary>
    public partial class EpGeneral : UserControl
    {
        /// <summary>
        /// The change callback makes every Source assignment, whether from code or a binding,
        /// rebuild the view model.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(EpDebugModel), typeof(EpGeneral), new UIPropertyMetadata(new PropertyChangedCallback(SourceChangedCallback)));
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
            EpGeneral epDebug = d as EpGeneral;
            epDebug.Source = (EpDebugModel)e.NewValue;
            // EpGeneralViewModel reads Source and its EpGeneralModel in its constructor, so both
            // must be non-null at this point.
            epDebug.DataContext = new EpGeneralViewModel(epDebug);
        }

        public EpGeneral()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rejects the whole input at the first character that is not a digit, e.g. "4x" is blocked
        /// and "42" passes; any Unicode decimal digit counts as a digit.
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
