/*
 * Describes one binary-file entry of a script and collects it. The File pattern is expanded to
 * concrete paths, and each path is stored through a FileInfoCollector. The resulting ids are
 * tagged with Groups and checked afterwards. Paths with * or ? are enumerated first, optionally
 * through subdirectories minus one excluded subdirectory; plain paths are collected directly. An
 * optional hex string becomes bytes handed to each collection, and files reported as
 * ContentsDidNotMatch are dropped. Problems are logged on the owning Collector and, depending on
 * AutoError, raised as automatic errors.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    public class ScBinaryFile : ScriptItem
    {
        private string initial_hex;
        private byte[] initial_data;
        
        /// <summary>
        /// Passed to Register on each Collect and updated when registration fails or ResultCheck
        /// raises an automatic error.
        /// </summary>
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotProcessed;

        public string File { get; set; }
        public Expand.By ExpandBy { get; set; }
        public SystemView SystemView { get; set; }
        public bool FromSubDirs { get; set; }
        public List<string> Groups { get; set; }
        public string DirInArchive { get; set; }
        /// <summary>
        /// A non-empty hex string is also decoded into initial_data. Null or empty keeps the bytes
        /// decoded before, which stay null if none ever were.
        /// </summary>
        public string IfInitialHex
        {
            get { return initial_hex; }
            set
            {
                initial_hex = value;
                if (!string.IsNullOrEmpty(value))
                    initial_data = SdConvert.HexToBytes(value);
            }
        }
        public string ExcludeSubDir { get; set; }
        /// <summary>
        /// Replaced on every Collect by the expansion result; null or empty means nothing was
        /// collected.
        /// </summary>
        public List<string> ExpandedFiles { get; private set; }
        /// <summary>
        /// Ids of every file kept by Collect; it is appended to and never cleared, so repeated
        /// Collect calls accumulate ids and ResultCheck re-checks the earlier ones too.
        /// </summary>
        public List<long> FileIdList { get; private set; }
        /// <summary>
        /// Id of the last plain, non-wildcard path that was kept, or 0 if none was.
        /// </summary>
        public long FileId { get; private set; }

        public ScBinaryFile()
        {
            this.Groups = new List<string>();
            this.FileIdList = new List<long>();
            this.FileId = 0;
        }
        internal void Collect(FileInfoCollector collector, Collector scriptCmd)
        {
            // A failed registration marks this item RanError and skips expansion, collection and
            // ResultCheck.
            if (Register(scriptCmd, new ObjectName(this), _CmdStatus) == SdCmdTbl.Status.Error)
            {
                _CmdStatus = SdCmdTbl.Status.RanError;
                return;
            }
            // The registry path kinds yield a single path, wrapped in a one-element list so both
            // branches feed the same loop.
            if (ExpandBy == Expand.By.PathFromNativeRegValue || ExpandBy == Expand.By.PathFromWow64RegValue)
            {
                ExpandedFiles = new List<string>(new string[] { ExpandFromReg.Value(scriptCmd.Db, ExpandBy, File, scriptCmd.RowId, new ObjectName(this)) });
            }
            else
            {
                ExpandedFiles = Expand.ValueSet(scriptCmd.Db, ExpandBy, File, scriptCmd.RowId, new ObjectName(this));
            }
            // With nothing expanded, Collect returns before ResultCheck, so no missing-file entry
            // is logged.
            if (ExpandedFiles == null || ExpandedFiles.Count == 0)
            {
                return;
            }
            foreach (string expandedFile in ExpandedFiles)
            {
                if (string.IsNullOrEmpty(expandedFile))
                {
                    // Empty entries in the expansion are skipped rather than treated as paths.
                    continue;
                }
                // A wildcard anywhere in the path takes the enumeration route. The pattern is
                // split by LongPath.GetDirectory and LongPath.GetFilename when subdirectories are
                // searched.
                if (expandedFile.Contains("*") || expandedFile.Contains("?"))
                {
                    List<long> list;
                    if (FromSubDirs)
                    {
                        if (string.IsNullOrEmpty(ExcludeSubDir))
                        {
                            list = collector.CollectFilesInfo(LongPath.GetDirectory(expandedFile), LongPath.GetFilename(expandedFile), this.SystemView);
                        }
                        else
                        {
                            list = collector.CollectFilesInfo(LongPath.GetDirectory(expandedFile), LongPath.GetFilename(expandedFile), ExcludeSubDir, this.SystemView);
                        }
                    }
                    else
                    {
                        // Without FromSubDirs the whole pattern goes to the collector unsplit.
                        list = collector.CollectFilesInfo(expandedFile, SystemView);
                    }
                    foreach (long currFileId in list)
                    {
                        // Each id is collected inside its own try, so a failure skips only that
                        // file and the rest are still processed.
                        try
                        {
                            var result = collector.CollectWholeFile(currFileId, this.DirInArchive, this.initial_data);
                            if (result != FileInfoCollector.CollectionResult.ContentsDidNotMatch)
                            {
                                this.FileIdList.Add(currFileId);
                                AddFileGroups(scriptCmd.Db, currFileId);
                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    long fileId;
                    // For a plain path the collector returns the new id through fileId; no
                    // exception handling surrounds this call.
                    var result = collector.CollectWholeFile(out fileId, expandedFile, SystemView, this.DirInArchive, this.initial_data);
                    if (result != FileInfoCollector.CollectionResult.ContentsDidNotMatch)
                    {
                        this.FileId = fileId;
                        this.FileIdList.Add(this.FileId);
                        AddFileGroups(scriptCmd.Db, this.FileId);
                    }
                }
            }
            ResultCheck(scriptCmd);
        }

        /// <summary>
        /// Records this item's Groups, which by now include any appended by the owning command,
        /// against one file id.
        /// </summary>
        private void AddFileGroups(Db db, long uid)
        {
            SdGroupsTbl.AddGroupsForItem(db, SdGroupsTbl.ItemType.File, uid, this.Groups);
        }

        /// <summary>
        /// Checks every kept file after collection and logs FileReferenceFailed for each one that
        /// is missing, had an access error, or whose contents were not collected. Only the first
        /// matching case counts for each file. AutoError decides whether an automatic error is
        /// raised: ErrorIfFalse for missing files, ErrorIfTrue for access errors, and any setting
        /// but ErrorIfError for uncollected contents.
        /// </summary>
        private void ResultCheck(Collector scriptCmd)
        {
            foreach (long currFileId in FileIdList)
            {
                FileInfo file = FileInfo.Lookup(scriptCmd.Db, currFileId);
                if (!FsObject.IsPresent(file))
                {
                    string statement = "Binary file not found.";
                    if (AutoError == ErrorHandling.ErrorIfFalse)
                    {
                        this.SetIsDcAutoErrorTrue(scriptCmd, statement, file.NativePath);
                        _CmdStatus = SdCmdTbl.Status.EvaluatedFalse;
                    }
                    scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.FileReferenceFailed, statement + " File: " + file.NativePath));
                }
                else if (file.IsError)
                {
                    string statement = "Error accessing binary file. Winerror: " + file.Error;
                    if (AutoError == ErrorHandling.ErrorIfTrue)
                    {
                        this.SetIsDcAutoErrorTrue(scriptCmd, statement, file.NativePath);
                        _CmdStatus = SdCmdTbl.Status.RanError;
                    }
                    scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.FileReferenceFailed, statement + ". File: " + file.NativePath));
                }
                else if (!file.AreContentsCollected)
                {
                    string statement = "Error collecting binary file.";
                    if (AutoError != ErrorHandling.ErrorIfError)
                    {
                        this.SetIsDcAutoErrorTrue(scriptCmd, statement, file.NativePath);
                        _CmdStatus = SdCmdTbl.Status.RanError;
                    }
                    scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.FileReferenceFailed, statement + file.NativePath));
                }
            }
        }
    }
}
