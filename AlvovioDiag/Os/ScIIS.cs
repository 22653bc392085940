/*
 * Runs an IIS collection inside one database transaction. ScIIS.Run opens the transaction, builds
 * an IISCollector over the same Db, and hands it to the ScIISData it owns. ScIISData picks the
 * gather method from Collect; IIS6 is the only case, calling GatherIIS6. Run then ends the
 * transaction and reports Collected.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
    public class ScIISData {
        public enum CollectType { IIS6 };
        public CollectType Collect { get; set; }

        internal void CollectIIS(IISCollector Collector) {
            // A Collect value with no matching case, such as a cast integer, gathers nothing and
            // raises no error.
            switch (Collect) {
                case CollectType.IIS6:
                    Collector.GatherIIS6();
                    break;
            }
        }
    }

    public class ScIIS : Collector {
        /// <summary>
        /// Reads and writes go straight to _IISDat, so the setting lives only in that object.
        /// </summary>
        public ScIISData.CollectType Collect { get { return _IISDat.Collect; } set { _IISDat.Collect = value; } }
        private ScIISData _IISDat = new ScIISData();
        public ScIIS()
            : base() {
        }

        public override SdCmdTbl.Status Run() {
            Sql.TransactionBegin(Db);
            IISCollector Collector = new IISCollector(Db);
            _IISDat.CollectIIS(Collector);
            Sql.TransactionEnd(Db);
            return SdCmdTbl.Status.Collected;
        }
    }



}
