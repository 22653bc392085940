/*
 * Asks for credentials for the named server through a modal PasswordRequest form.
 */
namespace Alvovio.Diag.Ui.Net2
{
    using System.Net;
    using Alvovio.Diag.Ui.Net2.Dialog.PasswordRequest;

    class PasswordRequestViewModel : FormViewModel<PasswordRequest>
    {
        internal static NetworkCredential ShowDialog(string server_name)
        {
            PasswordRequest pm = new PasswordRequest();
            pm.ServerName = server_name;

            // OK yields a NetworkCredential, and any other result yields null, which callers must
            // handle.
            if (pm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return new NetworkCredential(pm.UserName, pm.Password);
            }
            return null;
        }
    }
}
