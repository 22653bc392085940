/*
 * Presents the Sylink dump level as a combo box in which the index equals the stored level, 1 to
 * 4; index 0, "Default", writes an empty value.
 */
namespace Alvovio.Diag.Products
{
    using System;
    using System.Collections.Generic;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag.Ui;
    using Alvovio.Diag.Framework.Win;
    using Alvovio.Diag;

    public class EpSylinkLevelModel : RegValueComboBox
    {
        public List<string> DisplayList { get { return _DisplayList; } }
        public int DisplayListIndex { get; set; }

        private List<string> _DisplayList = new List<string>
        {
            "Default",
            "1 - Least",
            "2",
            "3",
            "4 - Most"
        };

        /// <summary>
        /// DefaultOn is 4, which is the "4 - Most" entry.
        /// </summary>
        public EpSylinkLevelModel()
            : base("Log level", EpSyLinkModel.SylinkKey, EpDebugModel.ValueName.Sylink__DumpSylinkLevel, RegValueKind.DWORD, SystemView.Client, new RegValueDefaults(4, null))
        {
        }

        public override void AfterRead()
        {
            if (string.IsNullOrEmpty(Display))
            {
                DisplayListIndex = 0;
            }
            else
            {
                // Display "3" gives index 3, so no offset is applied, unlike the SMC client level.
                // An empty Display gives 0.
                DisplayListIndex = Convert.ToInt32(Display);
                if (DisplayListIndex > DisplayList.Count)
                {
                    DisplayListIndex = DisplayList.Count;
                }
            }
        }

        public override void BeforeWrite()
        {
            // Index 0 leaves Display empty; index 2 writes "2".
            if (DisplayListIndex == 0)
            {
                Display = string.Empty;
            }
            else
            {
                Display = DisplayListIndex.ToString();
            }
        }
    }
}
