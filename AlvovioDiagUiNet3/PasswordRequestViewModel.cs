/*
 * View model for the password prompt. Its static ShowDialog opens the window modally for a server
 * name and turns the entered user name and password into a NetworkCredential, or returns null when
 * the dialog is not accepted.
 */
using Alvovio.Diag.Framework;
using System;
using System.Net;

namespace Alvovio.Diag.Ui.Net3
{
    internal class PasswordRequestViewModel : WindowViewModel<PasswordRequest>
    {
        internal PasswordRequestViewModel(PasswordRequest dialog)
            : base(dialog)
        {
        }

        #region UI
        public String ServerName { get; set; }
        public String UserName { get; set; }
        public String Password { get; set; }
        #endregion UI

        internal static NetworkCredential ShowDialog(string server_name)
        {
            PasswordRequest dialog = new PasswordRequest();
            dialog.ViewModel.ServerName = server_name;

            if (dialog.ShowDialog() ?? false)
            {
                // PasswordBox.Password is not a dependency property and so cannot be bound, which
                // is why it is copied here by hand.
                dialog.ViewModel.Password = dialog.PassBox.Password;
                return new NetworkCredential(dialog.ViewModel.UserName,
                    dialog.ViewModel.Password);
            }

            return null;
        }
    }
}
