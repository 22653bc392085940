/*
 * Bridges a HealthStatus control to its bindings: OnChanged copies the control's Source into
 * HealthStatusModel and raises a change notification for that property.
 */
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    public class HealthStatusViewModel : ViewModel
    {
        HealthStatus m_HealthStatus;
        public HealthStatusModel HealthStatusModel { get; set; }
        
        public HealthStatusViewModel(HealthStatus healthStatus)
        {
            m_HealthStatus = healthStatus;
        }

        public void OnChanged()
        {
            HealthStatusModel = m_HealthStatus.Source;
            OnPropertyChanged("HealthStatusModel");
        }
    }
}
