namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// The dialog shown while a saved report is opened.
    /// </summary>
    public interface IOpenReportFileUi
    {
        /// <summary>
        /// The report file being opened.
        /// </summary>
        string SourceFile { get; }

        /// <summary>
        /// The database file taken out of the report.
        /// </summary>
        string SDBFileName { get; }

        void CloseDialog();
    }
}
