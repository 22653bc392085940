namespace Alvovio.Diag.Products
{
    using Alvovio.Diag.Ui;
    using Alvovio.Diag.Framework.Win;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag;

    /// <summary>
    /// This is the representation of the enable key in NAC,
    /// as opposed to Snac Enable
    /// </summary>
    public class EpNacModel : RegValueUi
    {
        #region constructor

        /// <summary>
        /// Same value name as the Snac model but under the NAC key, so EpSnacModel can mirror its
        /// value here.
        /// </summary>
        public EpNacModel()
            : base("Nac", EpSnacModel.NacKey, EpDebugModel.ValueName.NAC__Enabled, RegValueKind.DWORD, SystemView.Client)
        {
        }

        #endregion
    }
}
