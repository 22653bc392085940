/*
 * A user control that creates its own view model and exposes an InTab dependency property holding
 * a TabItem.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System.Windows;
    using System.Windows.Controls;

    using Framework;

    public partial class LpaAutoRun : UserControl {
        public static readonly DependencyProperty InTabProperty = DependencyProperty.Register("InTab", typeof(TabItem), typeof(LpaAutoRun), new UIPropertyMetadata(SourceChangedCallback));
        public TabItem InTab {
            get { return (TabItem)GetValue(InTabProperty); }
            set { SetValue(InTabProperty, value); }
        }
        /// <summary>
        /// Writes the new value back to InTab; setting an equal value again raises no further
        /// change.
        /// </summary>
        private static void SourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LpaAutoRun lpaAutoRun = d as LpaAutoRun;
            lpaAutoRun.InTab = (TabItem)e.NewValue;
        }

        public LpaAutoRun() {
            InitializeComponent();
            DataContext = new LpaAutoRunViewModel(this);
        }
    }
}
