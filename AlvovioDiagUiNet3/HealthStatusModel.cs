/*
 * Pairs a display label with the gauge model that a HealthStatus control shows beside it.
 */
namespace Alvovio.Diag.Ui.Net3
{
    public class HealthStatusModel : ViewModel
    {
        public string Text { get; set; }
        public HealthGaugeModel HGModel { get; set; }
        
        public HealthStatusModel(string text, HealthGaugeModel healthGaugeModel)
        {
            Text = text;
            HGModel = healthGaugeModel;
        }

    }
}
