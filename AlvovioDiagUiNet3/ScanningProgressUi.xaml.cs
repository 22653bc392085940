/*
 * User control that shows a Progress object through a Source dependency property. Whenever Source
 * changes, the callback builds a fresh ProgressUiViewModel from the control and sets it as
 * DataContext, so the bindings follow the new source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alvovio.Diag.Framework;
namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for ProgressUi.xaml
    /// </summary>
    public partial class ProgressUi : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Alvovio.Diag.Framework.Progress), typeof(ProgressUi), new UIPropertyMetadata(new PropertyChangedCallback(SourceChangedCallback)));
        public Alvovio.Diag.Framework.Progress Source
        {
            get { return (Alvovio.Diag.Framework.Progress) GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void SourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProgressUi p = d as ProgressUi;
            // WPF raises this callback only when the value actually changes, so writing back the
            // same value does not call it again.
            p.Source = (Framework.Progress)e.NewValue;
            p.DataContext = new ProgressUiViewModel(p);
        }
        public ProgressUi()
        {
            this.InitializeComponent();
        }
    }
}
