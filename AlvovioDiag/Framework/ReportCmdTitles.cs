/*
 * Holds the titles a report command shows for OK, warning and error outcomes. The two-argument
 * constructor uses one title for both warning and error.
 */
namespace Alvovio.Diag.Framework
{
    public class ReportCmdTitles
    {
        public string ErrorTitle { get; set; }
        public string WarningTitle { get; set; }
        public string OkTitle { get; set; }

        public ReportCmdTitles(string oktitle, string warningTitle, string errorTitle)
        {
            this.OkTitle = oktitle;
            this.WarningTitle = warningTitle;
            this.ErrorTitle = errorTitle;
        }

        public ReportCmdTitles(string oktitle, string warningErrorTitle)
            : this(oktitle, warningErrorTitle, warningErrorTitle)
        {
        }
    }
}
