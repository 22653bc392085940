/*
 * Supplies the sections listed in the extended scan status control and rebuilds them whenever the
 * control loads.
 */
using System.Collections.ObjectModel;
using Alvovio.Diag.Os;
using System.Windows;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class ScanStatusExVM : UserControlViewModel<ScanStatusEx>
    {
        #region Properties
        public string StatusText { get; set; }
        public int StatusTextLength
        {
            get 
            {
                // Zero for null or empty text, otherwise the character count.
                return string.IsNullOrEmpty(StatusText) ? 0 : StatusText.Length;
            }
        }
        public ObservableCollection<ScanSection> ScanSection { get; set; }
        #endregion

        public ScanStatusExVM(ScanStatusEx ScanStatusEx) : base(ScanStatusEx) { Loaded += new ViewModelEventHandler(ScanStatusExVM_Loaded); }

        /// <summary>
        /// Replaces the whole collection with a new one holding just a threat analysis section,
        /// whose constructor checks the current tool statuses again; the change event makes
        /// bindings pick up the new instance.
        /// </summary>
        public void Update(Window window = null) 
        {
            ScanSection = new ObservableCollection<ScanSection>();
            ScanSection.Add(new ThreatAnalysis());

            OnPropertyChanged("ScanSection");
        }

        void ScanStatusExVM_Loaded(object sender, object eventArgs)
        {
            Update();
        }

        internal void SubSectionClicked(ScanSubSection subSection) { subSection.Clicked(); }
    }
}
