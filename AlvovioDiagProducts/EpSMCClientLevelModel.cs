/*
 * Presents the SMC log level as a combo box whose index is one more than the stored level; index
 * 0, "Default", stands for no stored value.
 */
namespace Alvovio.Diag.Products
{
    using System;
    using System.Collections.Generic;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag.Ui;
    using Alvovio.Diag.Framework.Win;
    using Alvovio.Diag;

    /// <summary>
    /// This handles each debug requirement for Syslog
    /// </summary>
    public class EpSMCClientLevelModel : RegValueComboBox
    {
        public List<string> DisplayList { get { return _DisplayList; } }
        public int DisplayListIndex { get; set; }

        private List<string> _DisplayList = new List<string>
        {
            "Default",
            "0 - Debug",
            "1 - Info",
            "2 - Warning",
            "3 - Fatal"
        };

        public EpSMCClientLevelModel()
            : base("Log level", @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC", EpDebugModel.ValueName.SMC__smc_debug_log_level, RegValueKind.DWORD,
                 SystemView.Client, new RegValueDefaults(0, null))
        {
            DisplayListIndex = 0;
        }

        public override void AfterRead()
        {
            if (string.IsNullOrEmpty(Display))
            {
                DisplayListIndex = 0;
            }
            else
            {
                // Example: a stored 2 gives index 3, "2 - Warning". An empty Display selects
                // "Default" instead.
                DisplayListIndex = Convert.ToInt32(Display);
                DisplayListIndex++;
                if (DisplayListIndex > DisplayList.Count)
                {
                    DisplayListIndex = DisplayList.Count;
                }
            }
        }

        /// <summary>
        /// The argument is a level, not an index. The constructor's default of 0 therefore becomes
        /// index 1, "0 - Debug".
        /// </summary>
        public override void SetValue(object value)
        {
            DisplayListIndex = (int)value;
            DisplayListIndex++;
        }

        public override void BeforeWrite()
        {
            // Index 0, "Default", leaves Display empty; index 3 would give "2".
            if (DisplayListIndex == 0)
            {
                Display = string.Empty;
            }
            else
            {
                // Index 0 is "Default", so the written level is one less than the index
                Display = (DisplayListIndex - 1).ToString();
            }
        }
    }
}
