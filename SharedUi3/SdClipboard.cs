/*
 * Puts data on the system clipboard, retrying once after yielding the thread when the first
 * attempt fails with a COM error, and reporting a second failure in a message box instead of
 * throwing.
 */
using System.Windows;
using System.Threading;

namespace Alvovio.Diag.Ui.Net3
{
    public class SdClipboard
    {
        public static void SetData(string format, object data)
        {
            try
            {
                Clipboard.SetData(format, data);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                Thread.Sleep(0);
                try
                {
                    Clipboard.SetData(format, data);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    MessageBox.Show("Unable to Access Clipboard. Error: " + ex.Message);
                }
            }
        }
    }
}
