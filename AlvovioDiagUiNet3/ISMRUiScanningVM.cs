using System.Windows;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3.Properties;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    /// ISMRUiScanningVM
    /// <summary>
    /// Interface to provide the UI functions
    /// </summary>
    public interface ISMRUiScanningVM
    {
        /// <summary>
        /// The only member implementers must provide, for a Cancel click.
        /// </summary>
        void CancelButtonClicked();
    }
}
