/*
 * Holds the open-report dialog's state: the source file path, shown in SourceFileLabel on
 * construction, and the given OpenReportFile.
 */
namespace Alvovio.Diag.Ui.Net2
{
    using System;
    using System.Windows.Forms;

    internal class OpenReportViewModel : FormViewModel<OpenReport>
    {
        String _SourceFile;
        OpenReportFile _OpenReportFile;

        internal TextBox SourceFileLabel { get; set; }
        internal TextBox DestFileLabel { get; set; }

        internal OpenReportViewModel(string sourceFile, OpenReportFile openReportFile)
        {
            _SourceFile = sourceFile;
            this.SourceFileLabel.Text = _SourceFile;
            _OpenReportFile = openReportFile;
        }
        
        /// <summary>
        /// Control must be a Form, because the result of the cast is closed directly.
        /// </summary>
        public void CloseDialog()
        {
            (Control as Form).Close();
        }
    }
}
