/*
 * Script command that gathers directory statistics for each listed ScDir through one shared
 * FileInfoCollector, with no transaction and no progress display.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    [ContentProperty("Dirs")]
    public class ScDirStats : Collector
    {
        protected override bool AddNameToSource { get { return true; } }

        public List<ScDir> Dirs { get; private set; }

        public ScDirStats()
        {
            this.Dirs = new List<ScDir>();
        }

        public override SdCmdTbl.Status Run()
        {
            FileInfoCollector collector = new FileInfoCollector(this.Db);

            foreach (ScDir curDir in this.Dirs)
            {
                curDir.CollectStats(collector, this);
            }
            // Returns Ran whenever the loop completes; an exception from any directory leaves Run
            // early.
            return SdCmdTbl.Status.Ran;
        }
    }
}
