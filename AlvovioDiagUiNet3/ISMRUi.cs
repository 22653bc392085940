using System.Windows;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3.Properties;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    /// ISMRUi
    /// <summary>
    /// Interface to provide the UI functions
    /// </summary>
    interface ISMRUi
    {
        /// <summary>
        /// Implementers give the page they belong to and the view object to host.
        /// </summary>
        SMRHomePageButton.Page Page { get; }
        object Control { get; }
    }
}
