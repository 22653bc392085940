/*
 * Collects the contents of one or more text files into the database and links views to them.
 * Collect first runs the GetPathFromConfig hook, registers the item and expands File into paths.
 * It then collects each path, either directly, by wildcard or through CollectFilesInfo with
 * FromSubDirs, optionally keeping only the newest MostRecent files. Finally it checks every
 * collected record and writes each view with FileId. FileIdList keeps every collected id, while
 * FileId holds the single id only when one file was collected and is 0 otherwise. The status
 * starts as NotApplicable and is changed only by failure rules tied to AutoError.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    public class ScTextFile: ScriptItem
    {
        /// <summary>
        /// Caches the first lookup made by GetFileInfo, so it keeps pointing to the record for
        /// FileId as it was at that time.
        /// </summary>
        private FileInfo _FileInfo;

        /// <summary>
        /// Set by Collect and used by subclasses; it is null until Collect runs.
        /// </summary>
        protected Collector SCmd;
        public string File { protected get; set; }
        public Alvovio.Diag.Tables.Expand.By ExpandBy { get; set; }
        public string Description { get; set; }
        public SystemView SystemView { get; set; }
        public FsFiles.FormatType Format { get; set; }
        /// <summary>
        /// A MostRecent of 0 keeps every wildcard match; a positive value keeps that many of the
        /// newest matches by creation time.
        /// </summary>
        public int MostRecent { get; set; }
        public List<string> Groups { get; set; }
        public List<ViewTextFile> Views { get; set; }
        public uint SizeLimit { get; set; }
        public FileInfoCollector.SizeExceededAction ActionIfOversize { get; set; }
        public bool FromSubDirs { get; set; }
        public string ExcludeSubDir { get; set; }
        public string Product { get; private set; }
        //after expand
        public List<string> FilesExpanded { get; private set; }
        //foreach collected file
        public List<long> FileIdList { get; private set; }
        //first collected file, if only one was collected, else 0
        public long FileId { get; private set; }

        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotApplicable;
        internal SdCmdTbl.Status CmdStatus { get { return _CmdStatus; } }

        public ScTextFile()
        {
            this.FileIdList = new List<long>();
            this.Groups = new System.Collections.Generic.List<string>();
            this.Views = new System.Collections.Generic.List<ViewTextFile>();

            this.FileId = 0;
            this.Format = FsFiles.FormatType.Raw;
            // Defaults that apply when the script sets none: raw format, a size limit of
            // Int32.MaxValue and Head as the oversize action.
            this.SizeLimit = Int32.MaxValue;//2147483647
            this.ActionIfOversize = FileInfoCollector.SizeExceededAction.Head;
            this.FromSubDirs = false;
        }

        public void Collect(FileInfoCollector collector, Collector scriptCmd)
        {
            // SCmd must be set before the hook, since ScTextFileByConfig uses it to collect its
            // config file.
            this.SCmd = scriptCmd;
            this.GetPathFromConfig(collector);  // No Collection, just to get file path.

            // A registration error stops here with Fail, before any path is expanded or collected.
            if (this.Register(scriptCmd, new ObjectName(this), this._CmdStatus) == SdCmdTbl.Status.Error)
            {
                this._CmdStatus = SdCmdTbl.Status.Fail;
                return;
            }
            this.Product = scriptCmd.ShortName;
            FsFiles.FormatType newformat = FsFiles.FormatType.Raw;
            
            if (this.Format != FsFiles.FormatType.Raw)
            {
                newformat = newformat | this.Format;

            }
            
            // Registry expansion yields one value, so FilesExpanded then has exactly one entry,
            // which may be empty.
            if (this.ExpandBy == Alvovio.Diag.Tables.Expand.By.RegKey || this.ExpandBy == Alvovio.Diag.Tables.Expand.By.RegVal)
            {
                string regKey = ExpandFromReg.Value(scriptCmd.Db, this.ExpandBy, this.File, scriptCmd.RowId, new ObjectName(this));
                this.FilesExpanded =  new List<string>() { regKey };
            }
            else
            {
                this.FilesExpanded = Alvovio.Diag.Tables.Expand.ValueSet(scriptCmd.Db, this.ExpandBy, this.File, scriptCmd.RowId, new ObjectName(this));
            }

            // When nothing is expanded, FileNotPresent is given the unexpanded setting, such as
            // "Literal: " followed by the File text. The status becomes InvalidParam only if
            // AutoError is NotPresent, and views are not written.
            if (this.FilesExpanded == null || this.FilesExpanded.Count == 0)
            {
                this.FileNotPresent(scriptCmd, "expanded", this.ExpandBy.ToString() + ": " + this.File);
                return;
            }
            this.CollectFromDir(scriptCmd.Db, collector);
            this.ResultCheck(scriptCmd);

            new ObjectName(this);
            // Each view gets FileId, so when several files were collected every view refers to id
            // 0.
            foreach (ViewTextFile view in this.Views)
            {
                view.FileId = this.FileId;
                view.Write(scriptCmd.Db);
            }
        }

        #region helper methods
        //To be over-ridden by ScTextFileByConfig
        protected virtual void GetPathFromConfig(FileInfoCollector collector)
        { }

        public string GetFileName(Alvovio.Diag.Framework.Db db)
        {
            // Expands File once with Expand.Value, without collecting anything.
            return Alvovio.Diag.Tables.Expand.Value(db, this.ExpandBy, this.File);
        }
        // convenience method to add an HTML stream as it came from the raw text collection
        protected void AddHtml(Alvovio.Diag.Framework.Db db, Stream htmlStream, Alvovio.Diag.Framework.Blob.EncodingType encoding)
        {
            // Uses the cached record, so it targets FileId as it was at the first lookup.
            FileInfo fileInfo = this.GetFileInfo(db);
            fileInfo.AddHtml(db, htmlStream, encoding);
        }

        //Ensure that the file exists in the DB before returning contents
        protected string GetFile(Alvovio.Diag.Framework.Db db, FsFiles.FormatType format = FsFiles.FormatType.Raw)
        {
            // Content must be present for the requested format; otherwise a FileException is
            // thrown rather than empty text being returned.
            if (this.IsContentAvailable(db, format))
            {
                return TextFileCollector.GetFile(db, this.FileId, format);
            }
            throw new FileInfo.FileException("File not collected");
        }
        private bool IsContentAvailable(Alvovio.Diag.Framework.Db db, FsFiles.FormatType format = FsFiles.FormatType.Raw)
        {
            FileInfo fileInfo = this.GetFileInfo(db);

            if (FsObject.IsPresent(fileInfo))
            {
                // Decoded HTML has its own stored flag; every other format is judged by whether
                // the raw contents were stored.
                if (format == FsFiles.FormatType.HtmlDecoded)
                {
                    return fileInfo.IsHtmlContentCollectedInDatabase;
                }
                return fileInfo.AreContentsCollectedInDatabase;
            }
            return false;
        }
        private void CollectFromDir(Db db, FileInfoCollector collector)
        {
            List<FileInfo> mostRecentFilesList = new List<FileInfo>();
            foreach (string expandedFile in this.FilesExpanded)
            {
                if (!string.IsNullOrEmpty(expandedFile))
                {
                    // A path containing * or ? is treated as a pattern. The newest-file list is
                    // cleared so that each pattern keeps its own MostRecent files.
                    if(expandedFile.Contains("*") || expandedFile.Contains("?") )
                    {                        
                        mostRecentFilesList.Clear();
                        List<long> dirFileId = null;
                        // With FromSubDirs the path is split into its directory and file-name
                        // pattern for CollectFilesInfo, and ExcludeSubDir is passed only when it
                        // is set.
                        if (this.FromSubDirs == true)
                        {
                            if (string.IsNullOrEmpty(this.ExcludeSubDir))
                                dirFileId = collector.CollectFilesInfo(LongPath.GetDirectory(expandedFile), LongPath.GetFilename(expandedFile), this.SystemView);
                            else
                                dirFileId = collector.CollectFilesInfo(LongPath.GetDirectory(expandedFile), LongPath.GetFilename(expandedFile), this.ExcludeSubDir, this.SystemView);
                        }
                        else
                            dirFileId = collector.CollectFilesInfo(expandedFile, this.SystemView);
                        
                        foreach (var id in dirFileId)
                        {
                            FileInfo fileInfo = FileInfo.Lookup(db, id);
                            //Identify Most Recent Files from directory expansion
                            if (this.MostRecent == 0)
                            {
                                //Collect all files without waiting for mostRecentFileIds, and add to fileIdList.                                
                                try
                                {
                                    // With MostRecent 0 each match is collected at once from its
                                    // native path; a failure skips only that file.
                                    TextFileCollector tfc = new TextFileCollector(this, expandedFile);
                                    tfc.Path = fileInfo.NativePath;
                                    this.FileId = tfc.Collect(db, collector);
                                    this.FileIdList.Add(this.FileId);
                                }
                                catch (Exception exc)
                                {
                                }
                            }
                            else
                            {
                                //Identify most recent files in subdirectory
                                //If means you DO the file property to collect files from subdirectory,
                                //and then pick the x most recent ones for further processing.
                                this.AddMostRecentFileList(mostRecentFilesList, fileInfo);
                            }
                        }
                        //collect most recent files, and add to fileIdList
                        foreach (FileInfo fileInfo in mostRecentFilesList)
                        {
                            // Example: MostRecent 2 and matches created at times t1 < t2 < t3
                            // leave [t3, t2] here, collected newest first.
                            try
                            {
                                this.FileId = TextFileCollector.Collect(db, collector, new TextFileCollector(this, fileInfo));
                                this.FileIdList.Add(this.FileId);
                            }
                            catch (Exception exc)
                            {
                            }
                        }                        
                    }   //End If 'File' contains wildcard characters.
                    else  //Expanded file does not contain any wild card character
                    {
                        // Without wildcards, FromSubDirs still passes the directory and exact file
                        // name to CollectFilesInfo, and every returned id is collected.
                        if (this.FromSubDirs == true)
                        {
                            List<long> dirFileId = null;
                            //allow exlusion of any subdirectories in search if this.ExcludeSubDir is not empty
                            if (string.IsNullOrEmpty(this.ExcludeSubDir))
                                dirFileId = collector.CollectFilesInfo(LongPath.GetDirectory(expandedFile), LongPath.GetFilename(expandedFile), this.SystemView);
                            else
                                dirFileId = collector.CollectFilesInfo(LongPath.GetDirectory(expandedFile), LongPath.GetFilename(expandedFile), this.ExcludeSubDir, this.SystemView);

                            foreach (var id in dirFileId)
                            {
                                try
                                {                                
                                    FileInfo fileInfo = FileInfo.Lookup(db, id);
                                    this.FileId = TextFileCollector.Collect(db, collector, new TextFileCollector(this, fileInfo));
                                    this.FileIdList.Add(this.FileId);
                                }
                                catch (Exception exc)
                                {
                                }
                            } //end for each id foundin dirId list - subdirectories from RegKey
                        }
                        else
                        {
                            // A plain path has no catch here, so a collection exception leaves
                            // both this method and Collect; ScTextFiles and ScLicenseFiles catch
                            // it for each file.
                            this.FileId = TextFileCollector.Collect(db, collector, new TextFileCollector(this, expandedFile));
                            this.FileIdList.Add(this.FileId);
                        }
                    }
                }
            }
            // The count covers ids from all expanded paths; for example, two plain paths with one
            // file each end with FileId 0.
            if (this.FileIdList.Count > 1)
            {//If more than one file was collected, FileId never points to a file
                //We want multi-file collection to re tried by retry-Normal command 
                //otherwise it could be atted to the Category data.
                this.FileId = 0;
            }
        }
        private void ResultCheck(Collector scriptCmd)
        {
            // Every collected id is checked, and a later failure overwrites the status set by an
            // earlier one.
            foreach (var id in this.FileIdList)
            {
                FileInfo fileInfo = FileInfo.Lookup(scriptCmd.Db, id);
                
                // A missing record is not logged here; only the AutoError rule in FileNotPresent
                // applies.
                if (!FsObject.IsPresent(fileInfo))
                {//No file found for the given File attribute with wild characters *,?
                    this.FileNotPresent(scriptCmd, "found", fileInfo.NativePath); //"file found"
                }
                else
                {
                    // An access error is logged with its Windows error code and fails the item
                    // only when AutoError is Fail.
                    if (fileInfo.IsError)
                    {
                        string err = "Error accessing text file. Winerror: " + fileInfo.Error.ToString();
                        if (this.AutoError == ErrorHandling.Fail)
                        {
                            this.SetIsDcAutoErrorTrue(scriptCmd, err, fileInfo.NativePath);
                            this._CmdStatus = SdCmdTbl.Status.Fail;
                        }
                        scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.CommandFailed, err + ". File: " + fileInfo.NativePath));
                    }
                    else if (!fileInfo.AreContentsCollected)
                    {
                        // Contents that were not collected fail the item under any AutoError mode
                        // except Silent, and are always logged.
                        string err = "Error collecting text file.";
                        if (this.AutoError != ErrorHandling.Silent)
                        {
                            this.SetIsDcAutoErrorTrue(scriptCmd, err, fileInfo.NativePath);
                            this._CmdStatus = SdCmdTbl.Status.Fail;
                        }
                        scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.CommandFailed, err + fileInfo.NativePath));
                    }
                }
            }
        }
        /// <summary>
        /// Inserts fileInfo before the first entry with an older creation time, appends it only if
        /// there is room, then trims the list to MostRecent. Example with MostRecent 2: [t5, t3]
        /// plus t4 becomes [t5, t4, t3], then [t5, t4]; adding t1 changes nothing. A file with the
        /// same time as an entry goes after it.
        /// </summary>
        private void AddMostRecentFileList(List<FileInfo> mostRecentList, FileInfo fileInfo)
        {
            //Keep the most recent files(Count = this.MostRecent), sorted by most recent first
            int i = 0;
            bool isAdded = false;
            if (mostRecentList.Count != 0)
            {
                foreach (FileInfo file in mostRecentList)
                {
                    if (fileInfo.TimeCreated.CompareTo(file.TimeCreated) > 0)
                    {
                        mostRecentList.Insert(i, fileInfo);
                        isAdded = true;
                        break;
                    }
                    i++;
                }
            }

            if (!isAdded && mostRecentList.Count < this.MostRecent)
            {
                mostRecentList.Add(fileInfo);
            }

            if (mostRecentList.Count > this.MostRecent)
            {
                mostRecentList.RemoveAt(mostRecentList.Count - 1);
            }
        }
        private void FileNotPresent(Collector scriptCmd, string condition, string file)
        {
            string err = "Text file not found: " + file;
            // Only the NotPresent mode reacts, by setting InvalidParam; nothing is logged here.
            if (this.AutoError == ErrorHandling.NotPresent)
            {
                this.SetIsDcAutoErrorTrue(scriptCmd, err, file);
                this._CmdStatus = SdCmdTbl.Status.InvalidParam;
            }
        }
        private FileInfo GetFileInfo(Alvovio.Diag.Framework.Db db)
        {
            if (this._FileInfo == null)
            {
                this._FileInfo = FileInfo.Lookup(db, this.FileId);
            }
            return this._FileInfo;
        }
        #endregion
    }        
}
