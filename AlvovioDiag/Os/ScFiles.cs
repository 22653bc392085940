/*
 * Collects file information for every listed file item inside one database transaction, sharing
 * one file-info collector and one progress display across them.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.Windows.Forms;

namespace Alvovio.Diag.Os
{
    [ContentProperty("Files")]
    public class ScFiles: Collector
    {
        protected override bool AddNameToSource { get { return true; } }
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotApplicable;
        public List<ScFile> Files { get; private set; }
        public ScFiles()
        {
            this.Files = new System.Collections.Generic.List<ScFile>();
        }
        /// <summary>
        /// Collects every item inside one transaction. The status is that of the last item that
        /// failed; with none it is Ok.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            // The transaction spans all items, so their file records are committed together at
            // TransactionEnd.
            Sql.TransactionBegin(this.Db);
            FileInfoCollector fileCollector = new FileInfoCollector(this.Db);
            fileCollector.DisplayProgress = true;
            // The sub-progress bar is reset once per run, with a 100-step percent scale shared by
            // all items.
            App.Current.ProgressSubItem.Reset(Progress.ModeType.Percent, "Collecting File System Entries", 100);
            foreach (ScFile file in this.Files)
            {
                file.Collect(fileCollector, this);
                // Items that kept NotApplicable do not overwrite a failure reported by an earlier
                // item.
                if (file.CmdStatus != SdCmdTbl.Status.NotApplicable)
                    this._CmdStatus = file.CmdStatus;
            }            
            Sql.TransactionEnd(this.Db);
            if (this._CmdStatus == SdCmdTbl.Status.NotApplicable)
            {
                this._CmdStatus = SdCmdTbl.Status.Ok;
            }
            return this._CmdStatus;
        }
    }
}
