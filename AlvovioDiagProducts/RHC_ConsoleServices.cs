#region

using Alvovio.Diag.Tables;

#endregion

namespace Alvovio.Diag.Products
{
    /// <summary>
    ///     Displays status for EPConsole Services
    /// </summary>
    public class RHC_ConsoleServices : RptServices
    {

        /// <summary>
        /// Standard constructor for this report.  The constructor should always set the components
        /// that are common to all plugins: Name, PluginShortName, and Category.  In addition it should
        /// add knowledge base articles and any table dependencies.
        /// </summary>
        public RHC_ConsoleServices()
            : base(EPConsoleServices.ForThisSystem)
        {
            SetCategory = SdProdScanTbl.CategoryType.Manageme;
            LTPrefix = "EPConsole_Report_ConsoleServices";
            SetShortName = "EPConsole";
            Name = "RHC_ConsoleServices";
            AddKb("EPConsole_Report_ConsoleServices_KBTitle_LT", 0,
                  "Are the Alvovio Endpoint Protection drivers loaded and services running?", "TECH92415");
        }

        /// <summary>
        ///     Gets the product name LTID for this product depending on the Standard/CSP install type on Release
        /// </summary>
        public string ProductNameLTID
        {
            get
            {
                // Any install that is not an SPC install, the standard case, uses the SEPM product
                // name.
                if (!EPConsole.Local.IsSpc)
                {
                    return "EPConsole_SEPM_LT";
                }

                return "EPConsole_SPC_LT";
            }
        }

        /// <summary>
        ///     Gets localized title for this report replacing Alvovio Endpoint Protection Manager with CSP as needed
        /// </summary>
        /// <value>The report title</value>
        public override string Title
        {
            get
            {
                switch (Status)
                {
                    case SdRptTbl.StatusType.Bad:
                        return BuildPluginLT("Title_Error", ProductNameLTID);

                    case SdRptTbl.StatusType.Good:
                    // ConfigOk shares the OK title, so a report that Health Check marks as
                    // configured reads the same as Good.
                    case SdRptTbl.StatusType.ConfigOk: // Health Check can set this
                        return BuildPluginLT("Title_Ok", ProductNameLTID);

                    // Every other status, such as Unknown or Advisory, falls back to the neutral
                    // title.
                    default:
                        return BuildPluginLT("Title", ProductNameLTID);
                }
            }
        }

        /// <summary>
        ///     Gets localized report "Overview" replacing product name with CSP or SEPM as necessary.  This paragraph
        ///     should describe what the report tests in clear non-technical terms in the present tense.
        /// </summary>
        /// <value>The report overview.</value>
        public override string Overview
        {
            get { return BuildPluginLT("Overview", ProductNameLTID); }
        }
    }
}
