/*
 * A titled group of subsections for the scan status view, kept in an observable collection so
 * bound lists follow additions.
 */
using Alvovio.Diag.Ui;
using System.Collections.ObjectModel;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Ui.Net3;
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    public class ScanSection
    {
        #region Properties
        public ObservableCollection<ScanSubSection> SubSection { get; set; }
        public LtString SectionTitle { get; set; }
        #endregion
        public ScanSection() { SubSection = new ObservableCollection<ScanSubSection>(); }
        public ScanSection(string sectionTitle) : this() { SectionTitle = new LtString(sectionTitle); }
        /// <summary>
        /// A linear search that returns the first subsection for the button, or null when none
        /// matches; the presence check built on it lets subclasses avoid adding a button twice.
        /// </summary>
        public ScanSubSection GetSubSection(AppUi.Button button)
        {
            foreach (ScanSubSection subSection in SubSection) { if (subSection.Button == button) { return subSection; } }
            return null;
        }
        public bool IsScanSubSectionPresent(AppUi.Button button)
        {
            if (GetSubSection(button) != null) { return true; }
            return false;
        }
    }
}
