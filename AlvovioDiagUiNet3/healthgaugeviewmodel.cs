/*
 * Holds the gauge's current model, and OnChanged raises a change notice for Model when it replaces
 * it, so bindings on Model read it again.
 */
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    public class HealthGaugeViewModel : ViewModel
    {
        public HealthGaugeModel Model { get; set; }

        public HealthGaugeViewModel()
        {
        }

        public void OnChanged(HealthGaugeModel model)
        {
            this.Model = model;
            this.OnPropertyChanged("Model");
        }
    }
}
