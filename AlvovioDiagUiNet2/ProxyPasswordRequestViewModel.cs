/*
 * Shows a modal ProxyPasswordRequest form and, on OK, copies the entered user name and password
 * into this object; any other result is reported as Cancel.
 */
namespace Alvovio.Diag.Ui.Net2
{
    using Alvovio.Diag.Ui.Net2.Dialog.ProxyPasswordRequest;
    using System.Windows.Forms;

    class ProxyPasswordRequestViewModel : FormViewModel<ProxyPasswordRequest>
    {
        /// <summary>
        /// Set only on OK, so after a cancel they keep earlier values or null.
        /// </summary>
        public string UserName { get; private set; }
        public string Password { get; private set; }

        public DialogResult ShowDialog()
        {
            ProxyPasswordRequest pm = new ProxyPasswordRequest();

            if (pm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.UserName = pm.UserName;
                this.Password = pm.Password;
                return DialogResult.OK;

            }
            return DialogResult.Cancel;
        }

    }
}
