/*
 * Holds the state behind the OpenReport window: the given source file, an SDB file name that
 * starts empty and is set only inside this class, and the window itself, which Cancel closes.
 */
using System.Windows;
namespace Alvovio.Diag.Ui.Net3
{
    internal class OpenReportViewModel : UiPropertyChange
    {
        private Window _Opening;
        public string SourceFile { get; set; }
        internal string SDBFileName { get; private set; }
        internal string PathInArchive = string.Empty;

        delegate bool Func7z();

        internal OpenReportViewModel()
            : base()
        {
            SDBFileName = "";
        }

        internal OpenReportViewModel(Window opening)
            : this()
        {
            _Opening = opening;
        }

        internal void Loaded()
        {
            // Raising the notice lets a binding pick up a SourceFile that was set after
            // construction.
            OnPropertyChanged("SourceFile");
        }

        internal void CancelClicked()
        {
            _Opening.Close();
        }
    }
}
