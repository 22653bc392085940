/*
 * Reports whether IIS is installed and whether its version is supported for EPConsole. Run calls
 * IsIISInstalled, which adds a version value test and a supported or not-supported test, or a
 * not-installed test. Title chooses its text from the resulting Status.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class RPIHC_IISInstalled : Reporter
    {
        #region Manifest
        /// <summary>
        /// Short name of product associated with Report.
        /// </summary>
        public override string ShortName
        { get { return "EPConsole"; } }

        /// <summary>
        /// Product Category
        /// </summary>
        public override SdProdScanTbl.CategoryType Category
        { get { return SdProdScanTbl.CategoryType.RpdInstall; } }

        /// <summary>
        /// Overview of the Report.
        /// </summary>
        public override string Overview
        { get { return "EPConsole_RPIHC_IISInstalled_Overview_LT"; } }

        /// <summary>
        /// Problem description.
        /// </summary>
        public override string Problem
        { get { return String.Empty; } }

        /// <summary>
        /// Title displayed in the Report.
        /// </summary>
        public override string Title
        {
            get
            {
                // Only Info and Error have their own titles; every other status, including Warning
                // and Value, falls through to the Unknown title.
                if (Status == SdRptTbl.StatusType.Info)
                    return "EPConsole_RPIHC_IISInstalled_LT";

                else if (Status == SdRptTbl.StatusType.Error)
                    return "EPConsole_RPIHC_IISInstalledErr_LT";

                return "EPConsole_RPIHC_IISInstalledUnknown_LT";
            }
        }

        /// <summary>
        /// Knowledge use defined for the Report.
        /// </summary>
        public override List<RptKb> RptKbList
        {
            get
            {
                List<RptKb> k = new List<RptKb>();
                // Builds the single KB entry from its title text, position 0, an empty purpose and
                // the article id.
                k.Add(NewKb("EPConsole_RPIHC_IISInstalled_KBTitle_LT", 0, "", "TECH92099"));
                return k;
            }
        }

        #endregion Manifest
        #region Constructors
        /// <summary>
        /// Create a reporter object.
        /// </summary>
        public RPIHC_IISInstalled()
            : base()
        {

        }

        #endregion Constructors

        /// <summary>
        /// Always returns Success; the IIS outcome is carried only by the tests added.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            IsIISInstalled();
            return SdCmdTbl.Status.Success;
        }



        private void IsIISInstalled()
        {
            try
            {
                if (SdProd.IsInstalled(Db, "MsftIIS"))
                {
                    string iis_version = SdProd.GetVersion(Db, "MsftIIS");
                    // The message uses the pipe-separated form: a leading text id, then the
                    // version as its argument.
                    AddTest(new RptTestSingleCol("IISVersion", SdRptTbl.StatusType.Value, "| EPConsole_RPIHC_IISInstalled_Version_LT|" + iis_version));
                    // Only major versions 5, 6 and 7 count as supported. For example, "7.5" gives
                    // Info, while "8.5" or "10.0" gives Error.
                    if (iis_version.StartsWith("7.") || iis_version.StartsWith("6.") || iis_version.StartsWith("5."))
                    {
                        AddTest(new RptTestSingleCol("IsIISInstalled", SdRptTbl.StatusType.Info, "EPConsole_RPIHC_IISInstalled_Supported_LT"));
                    }
                    else
                    {
                        AddTest(new RptTestSingleCol("IsIISInstalled", SdRptTbl.StatusType.Error, "EPConsole_RPIHC_IISInstalled_NotSupported_LT"));
                    }
                }
                else
                {
                    AddTest(new RptTestSingleCol("IsIISInstalled", SdRptTbl.StatusType.Error, "EPConsole_RPIHC_IISInstalled_NotInstalled_LT"));
                }
            }
            catch (System.Exception)
            {
                AddTest(new RptTestSingleCol("IsIISInstalled", SdRptTbl.StatusType.Unknown, "EPConsole_RPIHC_IISInstalledUnknown_LT"));
            }
        }
    }
}
