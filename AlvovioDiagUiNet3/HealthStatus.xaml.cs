/*
 * Hosts one health entry as a WPF user control whose Source dependency property holds a
 * HealthStatusModel. Each instance creates its own HealthStatusViewModel as DataContext. Any
 * change to Source is pushed into that view model through the property callback, which calls
 * OnChanged so the bindings refresh.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for HealthStatus.xaml
    /// </summary>
    public partial class HealthStatus : UserControl
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register
            ("Source", typeof(HealthStatusModel),
             typeof(HealthStatus),
             new UIPropertyMetadata(SourceChangedCallback));

        public HealthStatusModel Source
        {
            get { return (HealthStatusModel) GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Runs after Source changes. It assumes d is a HealthStatus whose DataContext is still the
        /// view model created in the constructor.
        /// </summary>
        private static void SourceChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            HealthStatus healthStatus = d as HealthStatus;
            healthStatus.Source = (HealthStatusModel) e.NewValue;
            (healthStatus.DataContext as HealthStatusViewModel).OnChanged();
        }

        public HealthStatus()
        {
            InitializeComponent();

            this.DataContext = new HealthStatusViewModel(this);
        }

        public HealthStatus(HealthStatusModel model)
            : this()
        {
            (this.DataContext as HealthStatusViewModel).HealthStatusModel = model;
        }
    }
}
