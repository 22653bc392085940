/*
 * Script command that collects directory entries for each listed ScDir inside one database
 * transaction, sharing a FileInfoCollector and a progress display; child elements in script markup
 * fill Dirs.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    [ContentProperty("Dirs")]
    public class ScDirs : Collector
    {
        protected override bool AddNameToSource { get { return true; } }

        public List<ScDir> Dirs { get; private set; }
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotProcessed;

        public ScDirs()
        {
            this.Dirs = new List<ScDir>();
        }

        public override SdCmdTbl.Status Run()
        {
            Sql.TransactionBegin(this.Db);
            FileInfoCollector collector = new FileInfoCollector(this.Db);

            collector.DisplayProgress = true;
            App.Current.ProgressSubItem.Reset(Progress.ModeType.ByCount, "Collecting File System Entries", 100);
            // There is no per-directory exception handling, so an exception from one directory
            // propagates out of Run and later directories are not collected.
            foreach (ScDir curDir in this.Dirs)
            {
                curDir.CollectDir(collector, this);
            }
            Sql.TransactionEnd(this.Db);
            // _CmdStatus is assigned nowhere else, so a completed Run returns Ran.
            if (_CmdStatus == SdCmdTbl.Status.NotProcessed)
                _CmdStatus = SdCmdTbl.Status.Ran;
            return _CmdStatus;
        }
    }
}
