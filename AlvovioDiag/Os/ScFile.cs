/*
 * Describes one file entry to collect. Its File setting is expanded into paths, each non-empty
 * path goes through the shared file-info collector, and the resulting record ids are kept for
 * callers. Collect must run before FileId or FileIdList hold results. Collect also sets the item's
 * status from registration, lookup and AutoError rules; the status starts as NotApplicable and
 * changes only in a failure case.
 */
using System.Collections.Generic;
using LWFile = System.IO.File;


using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Path = System.IO.Path;

namespace Alvovio.Diag.Os
{
    public class ScFile: ScriptItem
    {
        public string File { protected get; set; }
        public System.Collections.Generic.List<string> ExpandedFiles { get; private set; }//after expand
        public Alvovio.Diag.Tables.Expand.By ExpandBy { get; set; }
        public Alvovio.Diag.Framework.SystemView SystemView { get; set; }
        //foreach file record id
        public System.Collections.Generic.List<long> FileIdList { get; private set; }//after collection
        private long _fileId;
        //first collected file, if only one was collected, else 0
        public long FileId
        {
            // With ids 7 and 9 in FileIdList, _fileId is 9 but this returns 0; with an empty list
            // it also returns 0.
            get
            {
                if (this.FileIdList.Count == 1)
                {
                    return this._fileId;
                }
                return 0;
            }
            set
            {
                this._fileId = value;
            }
        }

        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotApplicable;
        internal SdCmdTbl.Status CmdStatus { get { return _CmdStatus; } }
        public ScFile()
        {
            this.FileIdList = new List<long>();
        }
        // Return the list of file name strings after expanding the file property
        public System.Collections.Generic.List<string> Expand(ScriptCmd scriptCmd)
        {
            // Registry expansion gives a single value, so the list has exactly one entry; Collect
            // skips that entry if it is empty.
            if (this.ExpandBy == Alvovio.Diag.Tables.Expand.By.RegKey || this.ExpandBy == Alvovio.Diag.Tables.Expand.By.RegVal)
            {
                List<string> regKeyList = new List<string>();
                string regKey = ExpandFromReg.Value(scriptCmd.Db, this.ExpandBy, this.File, scriptCmd.RowId, new ObjectName(this));
                
                regKeyList.Add(regKey);
                this.ExpandedFiles = regKeyList;
            }
            else
            {
                this.ExpandedFiles = Alvovio.Diag.Tables.Expand.ValueSet(scriptCmd.Db, this.ExpandBy, this.File, scriptCmd.RowId, new ObjectName(this));
            }
            return this.ExpandedFiles;
        }
        // Collect common file information in the collection table.
        internal void Collect(FileInfoCollector collector, Collector scriptCmd)
        {
            // A registration error ends collection before any expansion, leaving FileIdList empty.
            if (this.Register(scriptCmd, new ObjectName(this), this._CmdStatus) == SdCmdTbl.Status.Error)
            {
                this._CmdStatus = SdCmdTbl.Status.Fail;
                return;
            }

            this.Expand(scriptCmd);
            // A null expansion result collects nothing and leaves the status unchanged.
            if (this.ExpandedFiles != null)
            {
                //call file collector using file property
                foreach (string expandedFile in this.ExpandedFiles)
                {
                    if (!string.IsNullOrEmpty(expandedFile))
                    {
                        long id = collector.CollectFileInfo(expandedFile, this.SystemView);

                        // Every id is recorded, even for a file that is missing or unreadable, so
                        // the checks below run on the looked-up records.
                        this.FileId = id;
                        this.FileIdList.Add(id);
                        FileInfo fileInfo = FileInfo.Lookup(scriptCmd.Db, id);
                        // A missing file is always logged; it changes the status to InvalidParam
                        // only when AutoError is NotPresent.
                        if (FsObject.IsPresent(fileInfo) == false)
                        {
                            string err = "File not found.";
                            if(this.AutoError == ScriptItem.ErrorHandling.NotPresent)
                            {
                                this.SetIsDcAutoErrorTrue(scriptCmd, err, expandedFile);
                                this._CmdStatus = SdCmdTbl.Status.InvalidParam;
                            }
                            scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.CommandFailed, err + expandedFile));
                        }
                        else if (fileInfo.IsError == true)
                        {
                            // An access error is always logged with its Windows error code; the
                            // status becomes Fail only when AutoError is Fail.
                            string err = "Error accessing file. Winerror: " + fileInfo.Error.ToString();
                            if (this.AutoError == ScriptItem.ErrorHandling.Fail)
                            {
                                this.SetIsDcAutoErrorTrue(scriptCmd, err, expandedFile);
                                this._CmdStatus = SdCmdTbl.Status.Fail;
                            }
                            scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.CommandFailed, err + ". File: " + expandedFile));
                        }
                    }
                }
            }
        }
    }
}
