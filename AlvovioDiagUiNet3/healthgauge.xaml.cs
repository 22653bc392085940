/*
 * User control that shows a HealthGaugeModel through a HealthGaugeViewModel, which the constructor
 * creates as its DataContext. Setting HGSource, from code or a binding, fires the change callback,
 * which hands the new model to that view model so bound elements refresh.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for HealthGauge.xaml
    /// </summary>
    public partial class HealthGauge : UserControl
    {
        // Using a DependencyProperty as the backing store for HGSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HGSourceProperty = DependencyProperty.Register("HGSource", typeof(HealthGaugeModel), typeof(HealthGauge), new UIPropertyMetadata(SourceChangedCallback));

        public HealthGaugeModel HGSource
        {
            get
            {
                return (HealthGaugeModel)GetValue(HGSourceProperty);
            }

            set
            {
                SetValue(HGSourceProperty, value);
            }
        }

        /// <summary>
        /// Runs on every HGSource change. It relies on the DataContext still being the
        /// HealthGaugeViewModel set by the constructor, and a null new value is passed on as a null
        /// model.
        /// </summary>
        private static void SourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HealthGauge uc = d as HealthGauge;
            
            uc.HGSource = (HealthGaugeModel)e.NewValue;
            (uc.DataContext as HealthGaugeViewModel).OnChanged(uc.HGSource);
        }

        public HealthGauge()
        {
            InitializeComponent();
            this.DataContext = new HealthGaugeViewModel();
        }

        public HealthGauge(HealthGaugeModel model)
        : this()
        {
            (this.DataContext as HealthGaugeViewModel).Model = model;
        }
    }
}
