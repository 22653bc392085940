/*
 * Column control bound to one SMRHomePageButton. Setting SourceButton gives the control a fresh
 * SMRUiMainColViewModel wrapping that button, and clicking an image calls Clicked on the button
 * stored in that image's Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiMainCol.xaml
    /// </summary>
    public partial class SMRUiMainCol : UserControl
    {
        public static readonly DependencyProperty SourceButtonProperty =
            DependencyProperty.Register("SourceButton", typeof(SMRHomePageButton), typeof(SMRUiMainCol),
            new UIPropertyMetadata(SourceChangedCallback));

        public SMRHomePageButton SourceButton
        {
            get { return (SMRHomePageButton)GetValue(SourceButtonProperty); }
            set { SetValue(SourceButtonProperty, value); }
        }

        static void SourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SMRUiMainCol ctrl = d as SMRUiMainCol;
            // Assigning the value the property already holds does not re-trigger this callback,
            // because WPF only calls it when the effective value changes. Each real change
            // replaces DataContext with a new view model.
            ctrl.SourceButton = (SMRHomePageButton)e.NewValue;
            ctrl.DataContext = new SMRUiMainColViewModel();
            (ctrl.DataContext as SMRUiMainColViewModel).OnChanged(ctrl.SourceButton);
        }

         public SMRUiMainCol()
        {
            InitializeComponent();
        }

        void Image_Clicked(object sender, MouseButtonEventArgs e)
        {
            ((sender as Image).Tag as SMRHomePageButton).Clicked();
        }
    }
}
