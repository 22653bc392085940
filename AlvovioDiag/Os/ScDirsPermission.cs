/*
 * Script command that collects entries and permissions for each listed ScDirPermission inside one
 * database transaction, sharing one FileInfoCollector and a progress display; child elements in
 * script markup fill Dirs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    [ContentProperty("Dirs")]
    public class ScDirsPermission : Collector
    {
        protected override bool AddNameToSource { get { return true; } }

        public List<ScDirPermission> Dirs { get; private set; }
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotProcessed;

        public ScDirsPermission()
        {
            this.Dirs = new List<ScDirPermission>();
        }

        public override SdCmdTbl.Status Run()
        {
            Sql.TransactionBegin(this.Db);
            FileInfoCollector collector = new FileInfoCollector(this.Db);

            collector.DisplayProgress = true;
            App.Current.ProgressSubItem.Reset(Progress.ModeType.ByCount, "Collecting Text Files", 100);
            foreach (ScDirPermission file in this.Dirs)
            {
                // An exception from one directory is swallowed, so the rest are still processed
                // and the transaction is still ended.
                try
                {
                    file.CollectDir(collector, this);
                }
                catch
                {
                }
            }
            Sql.TransactionEnd(this.Db);
            // _CmdStatus is assigned nowhere else, so a completed Run returns Ran.
            if (_CmdStatus == SdCmdTbl.Status.NotProcessed)
                _CmdStatus = SdCmdTbl.Status.Ran;
            return _CmdStatus;
        }
    }
}
