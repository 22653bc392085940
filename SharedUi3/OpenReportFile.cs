/*
 * Provides the two steps a base open-report class leaves open. ReadFile loads the database from
 * the two files, builds the main UI and stores the original file name in the main window's view
 * model. OpenFileDialog shows an OpenReport window owned by the main window and returns it.
 */
using System.Windows;
using System.Windows.Threading;
using Alvovio.Diag.Framework;
namespace Alvovio.Diag.Ui.Net3
{
    public class OpenReportFile : Alvovio.Diag.Ui.OpenReportFile
    {
        public OpenReportFile()
            : base()
        {
        }

        public OpenReportFile(string file)
            : base(file)
        {
        }

        protected override void ReadFile(string sdbFile, string sdbzFile)
        {
            App.Current.Sdb.Read(sdbFile, sdbzFile);
            (AppUi.Current as AppUi3).CreateMainUi();
            ((System.Windows.Application.Current.MainWindow as MainWindow).DataContext as MainWindowViewModel).CurrentSDBZFile = App.Current.Sdb.FileNameOriginal;
        }

        protected override IOpenReportFileUi OpenFileDialog(string file)
        {
            OpenReport ui = new OpenReport(file);
            ui.Owner = Application.Current.MainWindow;
            // Show rather than ShowDialog, so the call returns at once while the window stays
            // open.
            ui.Show();
            return ui;
        }
    }
}
