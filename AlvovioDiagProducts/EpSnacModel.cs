/*
 * Models the SNAC enable switch as a two-entry combo box, Disabled or Enabled, and mirrors it into
 * the NAC enable value through a private EpNacModel. DisplayListIndex holds the state: AfterRead
 * sets it from the read Display, and BeforeWrite turns it back into Display. BeforeWrite then
 * copies that Display and PreviousData to the NAC model and writes it. Init resets the index and
 * sets IsSnac, and returns the same instance so the calls can be chained.
 */
namespace Alvovio.Diag.Products
{
    using System;
    using System.Collections.Generic;
    using Alvovio.Diag.Framework.Win;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag.Ui;
    using Alvovio.Diag;

    /// <summary>
    /// Snac classes that handle the syslog requirment for debug
    /// </summary>
    public class EpSnacModel : RegValueComboBox, IEpDebugModel
    {
        internal const string NacKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\NAC";
        internal const string SnacKey = NacKey + @"\SNAC";

        #region IsSnac

        /// <summary>
        /// Bool value if this is Snac
        /// </summary>
        public bool IsSnac { get; protected set; }
        #endregion

        public int DisplayListIndex { get; set; }

        #region IsAnyDebugEnabled

        /// <summary>
        /// Whether any debug is enabled
        /// </summary>
        public bool IsAnyDebugEnabled
        {
            get
            {
                // Only index 1, "Enabled", counts as on.
                return DisplayListIndex == 1;
            }
        }
        #endregion

        #region DebugState

        /// <summary>
        /// Debug state for debug menu
        /// </summary>
        public SimpleDebug.StateType DebugState
        {
            get
            {
                if (IsAnyDebugEnabled)
                {
                    return SimpleDebug.StateType.On;
                }
                return SimpleDebug.StateType.Off;
            }
        }
        #endregion

        public List<string> DisplayList = new List<string>
        {
            "Disabled",
            "Enabled"
        };

        private EpNacModel _EpNacModel = new EpNacModel();

        #region constructor

        /// <summary>
        /// SNAC and the private NAC model both use the value name NAC__Enabled, one under SnacKey
        /// and the other under NacKey.
        /// </summary>
        public EpSnacModel(): base("Snac", EpSnacModel.SnacKey, EpDebugModel.ValueName.NAC__Enabled, RegValueKind.DWORD, SystemView.Client)
        {
        }

        #endregion

        #region Init

        public EpSnacModel Init()
        {
            DisplayListIndex = 0;
            IsSnac = true;
            return this;
        }

        #endregion

        public EpSnacModel Clone()
        {
            return new EpSnacModel
            {
                DisplayListIndex = DisplayListIndex,
                PreviousData = PreviousData,
                IsSnac = IsSnac
            };
        }

        #region AfterRead

        public override void AfterRead()
        {
            if (string.IsNullOrEmpty(Display))
            {
                DisplayListIndex = 0;
            }
            else
            {
                // Display "1" gives index 1 ("Enabled") and "0" gives index 0; a larger number is
                // capped at DisplayList.Count, which is 2.
                DisplayListIndex = Convert.ToInt32(Display);
                if (DisplayListIndex > DisplayList.Count)
                {
                    DisplayListIndex = DisplayList.Count;
                }
            }
        }

        #endregion

        public override void BeforeWrite()
        {
            Display = DisplayListIndex.ToString();
            // The NAC value receives the same Display and the SNAC PreviousData before it is
            // written, so both keys carry the same setting.
            _EpNacModel.Display = Display;
            _EpNacModel.PreviousData = base.PreviousData;
            _EpNacModel.Write();
        }

        public override void SetValue(object value)
        {
            // Expects a boxed int; 0 or 1 selects an entry of DisplayList.
            DisplayListIndex = (int)value;
        }

        #region IEpDebugModel Members

        public void EnableDefaultDebug(bool readValues)
        {
            // Index 1 is "Enabled". The NAC model is given the same PreviousData before the write.
            SetValue(1, readValues);
            _EpNacModel.PreviousData = PreviousData;
            Write();
        }

        public void DisableDebugCmdLine()
        {
            // Index 0, "Disabled", is selected before writing.
            SetValue(0);
            Write();
        }

        public void RestoreBoth()
        {
            // Restore on its own reverts only the SNAC value; RestoreBoth also reverts the private
            // NAC model.
            Restore();
            _EpNacModel.Restore();
        }

        void IEpDebugModel.Restore()
        {
            // Callers going through IEpDebugModel reach only the base Restore, not RestoreBoth, so
            // the NAC value is not reverted on this path.
            base.Restore();
        }
        #endregion
    }
}
