/*
 * Runs a list of ScBinaryFile entries as one script command inside a single database transaction,
 * sharing one FileInfoCollector and a progress display, then writes the configured binary-file
 * views. Child elements in script markup fill Files, as ContentProperty names.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    [ContentProperty("Files")]
    public class ScBinaryFiles : Collector
    {
        protected override bool AddNameToSource { get { return true; } }

        public List<ScBinaryFile> Files { get; private set; }
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotProcessed;
        public List<string> Groups { get; set; }
        public List<ViewBinaryFileList> Views { get; set; }

        public ScBinaryFiles()
        {
            this.Groups = new List<string>();
            this.Files = new List<ScBinaryFile>();
            this.Views = new List<ViewBinaryFileList>();
        }

        public override SdCmdTbl.Status Run()
        {
            Sql.TransactionBegin(this.Db);
            FileInfoCollector collector = new FileInfoCollector(this.Db);

            collector.DisplayProgress = true;
            App.Current.ProgressSubItem.Reset(Progress.ModeType.ByCount, "Collecting Binary Files", 100);
            foreach (ScBinaryFile file in this.Files)
            {
                // Exceptions from one file are swallowed, so the remaining files are still
                // collected.
                try
                {
                    // The command's Groups are appended to each file's own list, so running again
                    // appends them a second time.
                    file.Groups.AddRange(this.Groups);
                    App.Current.ProgressSubItem.Increment(file.File);
                    file.Collect(collector, this);
                }
                catch
                {
                }
            }
            foreach (ViewBinaryFileList view in this.Views)
            {
                view.Write(this.Db);
            }
            Sql.TransactionEnd(this.Db);
            // Only this method sets _CmdStatus, so a completed Run returns Ran; per-file failures
            // stay in each ScBinaryFile.
            if (_CmdStatus == SdCmdTbl.Status.NotProcessed)
                _CmdStatus = SdCmdTbl.Status.Ran;
            return _CmdStatus;
        }
    }
}
