/*
 * Report that adds Backup Exec folders to the directory exceptions checked by the base exceptions
 * report. Run gathers the B2D device paths read from the BEDB_BtoD table, plus the dedup folder
 * given by the BE.Folder.PDDE variable when the PDDE feature is installed. It appends them to the
 * inherited Exceptions list and then calls base.Run. The report belongs to the BE_MS product and
 * the advanced features category, and its title, overview and KB texts are string keys.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    #region RBP_BE_SEPExceptions
    public class RBP_BE_SEPExceptions : RptExceptions
    {
        #region Methods and Properties

        private string _Title = "RBP_BE_SEPExceptions_Title_LT";
        /// <summary>
        /// Ties this report to the media server product through its short name constant.
        /// </summary>
        public override string ShortName
        {
            get
            {
                return BE_MEDIA_SERVER.ProductShortName;
            }
           
        }
        public override SdProdScanTbl.CategoryType Category
        {
            get
            {
                return SdProdScanTbl.CategoryType.AdvFeatures;
            }
        }

        public override string Overview
        {
            get
            {
                return "RBP_BE_SEPExceptions_OV_LT";
            }
        }

        public override string Problem
        {
            get
            {
                return String.Empty;
            }
        }

        public override string Title
        {
            get
            {
                return _Title;
            }
        }

        public override List<RptKb> RptKbList
        {
            get
            {

                // The KB entry's source names this report under the BE_MS short name.
                ObjectName source = new ObjectName(this, ShortName);

                return new List<RptKb>
                {
                    // parameters rptKbTitle, rptKbObjName, rptKbOptions, purpose
                    new RptKb("RBP_BE_SEPExceptions_KBTitle_LT", source, 0, "RBP_BE_SEPExceptions_KBPurpose_LT", "TECH181364"),
                };
            }
        }

        /// <summary>
        /// Adds the Backup Exec folders that should be excluded from scanning
        /// and checks them.
        /// </summary>
        /// <returns></returns>
        public override SdCmdTbl.Status Run()
        {
            // The Failed start value is always overwritten by base.Run.
            SdCmdTbl.Status status = SdCmdTbl.Status.Failed;

            // The Backup Exec folders must be in Exceptions before base.Run, which runs the check
            // on that list.
            Exceptions.AddRange(GetBEExceptions());

            status = base.Run();

            // Any base status other than Success, not only Failed itself, is reported as Failed.
            if (status != SdCmdTbl.Status.Success)
                return SdCmdTbl.Status.Failed;
            else
                return SdCmdTbl.Status.Success;
        }

      

        /// <summary>
        /// Collects the B2D folder entries first and the dedup entry last. If something throws
        /// here, the list built so far is returned and the stack trace is logged.
        /// </summary>
        internal List<DirectoryExceptionToCheck> GetBEExceptions()
        {
            List<DirectoryExceptionToCheck> dirExcList = new List<DirectoryExceptionToCheck>();

            try
            {
                dirExcList.AddRange(GetB2DFolders());
                // The dedup entry is added even when PDDE is absent, in which case it is a
                // default-constructed entry.
                dirExcList.Add(GetDeDupFolder());             
            }
            catch (Exception ex)
            {
                this.Log(new CmdLogEntry(new ObjectName(), SdCmdLogTbl.EntryType.ExceptionOccured, "SepException - GetBEExceptions() " + ex.StackTrace));
            }
            return dirExcList;
        }

      
        /// <summary>
        /// Retreive the B2D folders
        /// </summary>
        /// <returns></returns>
        internal List<DirectoryExceptionToCheck> GetB2DFolders()
        {
            List<DirectoryExceptionToCheck> b2dExceptionList = new List<DirectoryExceptionToCheck>();

            try
            {
                // Only B2D rows whose device GUID is not a single space are turned into
                // exceptions.
                SqlWhere where = new SqlWhere();
                where.And(BEDB_BtoDTbl.BEDB_BtoD_DevGUID_LTH, SqlWhere.Operator.NotEquals, " ");
                List<BEDB_BtoD> lBtoD = new List<BEDB_BtoD>(BEDB_BtoD.LookupList(this.Db, where));
                // Each device path becomes a directory exception with subdirectories included, a
                // manual expansion type and user exceptions tested. If a row throws, the entries
                // made so far are returned.
                foreach (BEDB_BtoD b2d in lBtoD)
                {
                    DirectoryExceptionToCheck dirToCheck = new DirectoryExceptionToCheck();
                    dirToCheck.IncludeSubDirs = true;
                    dirToCheck.Value = b2d.DevPath;
                    dirToCheck.ExpandByType = Expand.By.Manual;
                    dirToCheck.ExcType = ExceptionType.Directory;
                    dirToCheck.TestUserExceptions = true;
                    b2dExceptionList.Add(dirToCheck);
                }

            }
            catch (Exception ex)
            {
                this.Log(new CmdLogEntry(new ObjectName(), SdCmdLogTbl.EntryType.ExceptionOccured, "SepException - GetB2DFolders() " + ex.StackTrace));
            }

            return b2dExceptionList;
        }

       

        /// <summary>
        /// Right now this will just catch the default install of PDDE
        /// </summary>
        /// <returns></returns>
        internal DirectoryExceptionToCheck GetDeDupFolder()
        {
            // The dedup entry is filled in only when PDDEFeatureInstalled returns true. Otherwise
            // the entry returned is a default-constructed DirectoryExceptionToCheck that is still
            // added to the list.
            DirectoryExceptionToCheck dirToCheck = new DirectoryExceptionToCheck();
            try
            {
                // The PDDE health-check object is created only to ask whether the feature is
                // installed.
                RHC_PDDE_Postgresql rhc = new RHC_PDDE_Postgresql();
                if (rhc.PDDEFeatureInstalled())
                {                  
                        dirToCheck.ExpandByType = Expand.By.FsRegMap;
                        // Value is the variable BE.Folder.PDDE, which the product classes map
                        // (MapDir) to the PureDisk EtcPath folder, rather than a literal path.
                        dirToCheck.Value = "%BE.Folder.PDDE%";
                        dirToCheck.ExcType = ExceptionType.Directory;
                        dirToCheck.IncludeSubDirs = true;  
                                 
                }
            }
            catch (Exception ex)
            {
                this.Log(new CmdLogEntry(new ObjectName(), SdCmdLogTbl.EntryType.ExceptionOccured, "SepException - GetDeDupFolder() " + ex.StackTrace));
            }
            return dirToCheck;
        }

        #endregion Methods and Properties
    }
    #endregion RBP_BE_SEPExceptions
}
