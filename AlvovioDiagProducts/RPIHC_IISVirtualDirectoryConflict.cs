using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using System.Text.RegularExpressions;

using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    /// <summary>
    ///  This module checks the IIS virtual directories for names that
    ///  conflict with the ones installed with EPConsole.
    /// </summary>

    public class RPIHC_IISVirtualDirectoryConflict : Reporter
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
        { get { return "EPConsole_RPIHC_IISVirtualDirectoryConflict_Overview_LT"; } }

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
                // The checks run in order: whether IIS is known, whether it is installed, then the
                // conflict state. A null value at any step stops at its Unknown title.
                if (!is_iis_installed.HasValue)
                    return "EPConsole_RPIHC_IISVirtualDirectoryConflict_Title_IISUnknown_LT";
                if (is_iis_installed == false)
                    return "EPConsole_RPIHC_IISVirtualDirectoryConflict_Title_NoIIS_LT";
                if (!is_conflict.HasValue)
                    return "EPConsole_RPIHC_IISVirtualDirectoryConflict_Title_ConflictUnknown_LT";
                if (is_conflict == false)
                    return "EPConsole_RPIHC_IISVirtualDirectoryConflict_Title_NoConflict_LT";

                return "EPConsole_RPIHC_IISVirtualDirectoryConflict_Title_Conflict_LT";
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
                k.Add(NewKb("EPConsole_RPIHC_IISVirtualDirectoryConflict_KBTitle_LT",
                            0, 
                            "EPConsole_RPIHC_IISVirtualDirectoryConflict_KBPurpose_LT", 
                            "TECH92111"));
                return k;
            }
        }

        #endregion Manifest

        #region Constructors
        /// <summary>
        /// Create a reporter object.
        /// </summary>
        public RPIHC_IISVirtualDirectoryConflict()
            : base()
        {
        }

        #endregion Constructors

        public override SdCmdTbl.Status Run()
        {
            IsIISInstalled();

            // The conflict scan runs only when IIS is known to be installed; if the lookup failed,
            // is_conflict stays null.
            if (is_iis_installed == true)
                DirectoryNameConflict();

            return SdCmdTbl.Status.Success;
        }



        private void IsIISInstalled()
        {
            try
            {
                if (SdProd.IsInstalled(Db, "MsftIIS"))
                {
                    AddTest(new RptTestSingleCol("IsIISInstalled", SdRptTbl.StatusType.Info, "EPConsole_RPIHC_IISVirtualDirectoryConflict_IsIISInstalled_True_LT"));
                    is_iis_installed = true;
                }
                else
                {
                    AddTest(new RptTestSingleCol("IsIISInstalled", SdRptTbl.StatusType.Error, "EPConsole_RPIHC_IISVirtualDirectoryConflict_IsIISInstalled_False_LT"));
                    is_iis_installed = false;
                }
            }
            catch (System.Exception)
            {
                // is_iis_installed stays null here, so Run skips the conflict scan.
                AddTest(new RptTestSingleCol("IsIISInstalled", SdRptTbl.StatusType.Unknown, "EPConsole_RPIHC_IISVirtualDirectoryConflict_IsIISInstalled_NoData_LT"));
            }
        }


        /// <summary>
        /// Null means the state was never determined, and the Title getter reports Unknown for it.
        /// </summary>
        private bool? is_iis_installed = null;
        private bool? is_conflict = null;
        

        private void DirectoryNameConflict()
        {
            // All IIS virtual directories are stored in the IISProperty table as entries with Name
            // of "Path". We need to get the list for each unique virtual directory, and determine 
            // if any unique virtual directories conflict with what we install.

            // Get the list of Path entries
            List<IISProperty> virtual_dirs = IISProperty.LookupByName(Db, "Path");

            // Get the list of ep virtual directories
            string[] ep_dirs = EPConsoleVDirs.VDirNames;

            // See if EPConsole is installed, so we can check its Target directory
            bool ep_installed = SdProd.IsInstalled(Db, "EPConsole");

            //foreach path entry
            foreach (IISProperty prop in virtual_dirs)
            {
                String parentName = string.Empty;
                String parentPath = string.Empty;
                try
                {
                    //  Get the parent virtual directory name, so we can detect conflicts
                    Tables.IISDir dir = Tables.IISDir.LookupByRowId(Db, prop.ParentId);
                    parentName = dir.Name;
                    parentPath = dir.Path;

                    // Once true, a conflict is never reset to false by a later entry. It stays
                    // false until a row is processed, so with no Path rows it stays null.
                    if (is_conflict != true)
                        is_conflict = false;

                    foreach (string ep_dir in ep_dirs)
                    {
                        // Only the parent name is lowered, so this matches only if the VDirNames
                        // entries are already lower case.
                        if (parentName.ToLower().Equals(ep_dir))
                        {
                            if (ep_installed == true)
                            {
                                // Match TargetDir with what we expect:
                                // If we find a match, then we installed this EPConsole
                                string tDir = FsRegMap.GetPath(Db, "EPConsole.Folder.TargetDir");

                                // The path counts as ours when the value contains the installed
                                // target folder; otherwise the name is taken by another program.
                                if (prop.Value.Contains(tDir))
                                {
                                    AddTest(new RptTestSingleCol("DirectoryNameConflict", SdRptTbl.StatusType.Value, "EPConsole_RPIHC_IISVirtualDirectoryConflict_DirectoryNameConflict_False_LT : " + parentName + " with path " + parentPath));
                                }
                                else
                                {
                                    AddTest(new RptTestSingleCol("DirectoryNameConflict", SdRptTbl.StatusType.Error, "EPConsole_RPIHC_IISVirtualDirectoryConflict_DirectoryNameConflict_True_LT : " + parentName + " with path " + parentPath));
                                    is_conflict = true;
                                }
                            }
                            else
                            {
                                // With EPConsole not installed, any directory holding one of its
                                // names is a conflict.
                                AddTest(new RptTestSingleCol("DirectoryNameConflict", SdRptTbl.StatusType.Error, "EPConsole_RPIHC_IISVirtualDirectoryConflict_DirectoryNameConflict_True_LT : " + parentName + " with path " + parentPath));
                                is_conflict = true;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    // A failed parent lookup keeps an earlier conflict result; otherwise the title
                    // falls back to ConflictUnknown.
                    if (is_conflict != true)
                        is_conflict = null;
                }
            }
        }
    }
}
