using System;
using System.Collections.Generic;
using System.Windows.Markup;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    [ContentProperty("Files")]
    public class ScTextFiles : Collector
    {
        public List<string> Groups { get; set; }
        public List<ViewTextFileList> Views { get; set; }
        public List<ScTextFile> Files { get; private set; }

        protected override bool AddNameToSource { get { return true; } }

        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotApplicable;

        public ScTextFiles()
        {
            this.Files = new List<ScTextFile>();
            this.Groups = new List<string>();
            this.Views = new System.Collections.Generic.List<ViewTextFileList>();
        }
        /// <summary>
        /// Collects every item and writes the list views inside a single transaction. The status
        /// is that of the last item that failed; with none it is Ok.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            Sql.TransactionBegin(this.Db);
            FileInfoCollector fileCollector = new FileInfoCollector(this.Db);
            fileCollector.DisplayProgress = true;
            App.Current.ProgressSubItem.Reset(Progress.ModeType.Percent, "Collecting Text Files", 100);
            foreach (ScTextFile file in this.Files)
            {
                try
                {
                    // The collector's groups are appended to each item's own, so repeated runs add
                    // them again.
                    file.Groups.AddRange(this.Groups);
                    file.Collect(fileCollector, this);
                    if (file.CmdStatus != SdCmdTbl.Status.NotApplicable)
                        this._CmdStatus = file.CmdStatus;
                }
                catch (Exception exc)
                {
                    //If one of the ScTextFiles raises an error, we want to continue.
                }
            }


            new ObjectName(this);
            foreach (ViewTextFileList view in this.Views)
            {
                view.Write(this.Db);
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
