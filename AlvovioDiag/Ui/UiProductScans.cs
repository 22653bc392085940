using System.Collections.Generic;

using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// The scan categories the user checked, passed to product UI extensions so they can add
    /// their options for those scans.
    /// </summary>
    public class UiProductScans
    {
        public UiProductScans()
        {
            Checked = new List<SdProdScanTbl.CategoryType>();
        }

        public List<SdProdScanTbl.CategoryType> Checked { get; private set; }

        /// <summary>
        /// Appends the category; callers may add one category more than once.
        /// </summary>
        public void AddToChecked(SdProdScanTbl.CategoryType category)
        {
            Checked.Add(category);
        }
    }
}
