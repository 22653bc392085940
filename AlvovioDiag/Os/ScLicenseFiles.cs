/*
 * Collects each listed license file and parses its license keys into License rows, all inside one
 * database transaction. For each file the text-file collection runs first, then ParseLicenses on
 * either the single collected id or every id in FileIdList. An exception from one file moves on to
 * the next file.
 */
using System;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.Collections.Generic;
using System.Windows.Markup;

namespace Alvovio.Diag.Os
{
    [ContentProperty("Files")]
    public class ScLicenseFiles : Collector
    {
        public List<ScLicenseFile> Files { get; private set; }
        protected override bool AddNameToSource { get { return true; } }
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotApplicable;
        
        public ScLicenseFiles()
        {            
            this.Files = new List<ScLicenseFile>();
        }        

        public override SdCmdTbl.Status Run()
        {            
            Sql.TransactionBegin(this.Db);
            //Prepare for common file collection process
            FileInfoCollector fileCollector = new FileInfoCollector(this.Db);
            // The shared collector shows progress while files are gathered.
            fileCollector.DisplayProgress = true;
            App.Current.ProgressSubItem.Reset(Progress.ModeType.Percent, "Collecting License Files", 100);
            
            foreach (ScLicenseFile file in this.Files)
            {
                try
                {
                    file.Collect(fileCollector, this);                    
                    // The status is read before parsing, so parse errors never affect it.
                    if (file.CmdStatus != SdCmdTbl.Status.NotApplicable)
                        this._CmdStatus = file.CmdStatus;
                    //If file is already collected as one in the given path
                    if (file.FileId != 0)
                    {
                        // FileId is nonzero only when exactly one file was collected; with
                        // several, ScTextFile sets it to 0 and the ids are parsed one by one
                        // below.
                        file.ParseLicenses(this.Db, file.FileId);                        
                    }
                    else //file is a pattern, some expanded file path contains wild characters * or ?
                    {
                        // An empty list, such as a pattern with no match, parses nothing.
                        if (file.FileIdList != null && file.FileIdList.Count > 0)
                        {
                            foreach (long id in file.FileIdList)
                            {
                                file.ParseLicenses(this.Db, id);
                            }
                        }
                    }                    
                }
                catch (Exception e)
                {
                    
                }
            }
            Sql.TransactionEnd(this.Db);
            // The status is that of the last file that failed; with none it is Ok.
            if (this._CmdStatus == SdCmdTbl.Status.NotApplicable)
            {
                this._CmdStatus = SdCmdTbl.Status.Ok;
            }
            return this._CmdStatus;
        }
    }
}
