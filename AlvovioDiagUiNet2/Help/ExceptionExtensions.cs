using System;
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Help
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Sends the exception to Alvovio (a telemetry report). With a message, the message and
        /// the exception are also shown to the user.
        /// </summary>
        public static void ReportToAlvovio(this Exception ex, string message = null, string source = null)
        {
            try
            {
                new ExceptionCaught(source ?? (ex.TargetSite != null ? ex.TargetSite.Name : "Exception"), ex);
            }
            catch (Exception)
            {
                // Reporting must never add an error of its own.
            }

            if (message != null)
            {
                MessageBox.Show(message + Environment.NewLine + ex.ToString(), UiNames.ThisApp);
            }
        }
    }
}
