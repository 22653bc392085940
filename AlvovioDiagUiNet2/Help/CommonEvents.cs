using System;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Help
{
    /// <summary>
    /// Events of the program's life that several parts take part in.
    /// </summary>
    public static class CommonEvents
    {
        /// <summary>
        /// The program ends, whatever it ran; raised before the session database and the private
        /// temp directory go.
        /// </summary>
        public static event EventHandler AppShutdown;

        /// <summary>
        /// Raises AppShutdown, then removes what a reboot no longer needs (unless the program ends
        /// to reboot).
        /// </summary>
        public static void DoDuringAppShutdown()
        {
            EventHandler handler = AppShutdown;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
            SdRebooter.CleanUp();
        }
    }
}
