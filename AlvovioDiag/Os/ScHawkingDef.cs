/*
 * Collects virus definition state inside one database transaction. Run builds a HawkingDef for the
 * selected DefType through HawkingDef.Create and gives it the database, a file collector and the
 * type. Only when IsDefInstalled reports true does it walk the base definitions folder and the
 * current definitions. SyvenorDataVirusDefs32 is one such HawkingDef, and it picks its registry
 * locations from the recorded system architecture.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {


    public class ScHawkingDef : Collector {

        public enum Type {
            Quick,
            ForSupport,
        }

        HawkingDef _HawkingDef;
        FileInfoCollector _FileCollect;
        SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.InProgress;

        protected override bool AddNameToSource {
            get { return true; }
        }
        public SyvenorDefTbl.Type DefType { get; set; }
        public ScHawkingDef.Type CollectionType { get; set; }

        public override SdCmdTbl.Status Run() {

            Sql.TransactionBegin(Db);
            new FileInfoCollector(Db);
            _FileCollect = new FileInfoCollector(Db);

            // IsDefInstalled in the subclass reads Db, and the collection steps use Db and
            // FileCollect, so these assignments must come before those calls.
            _HawkingDef = HawkingDef.Create(DefType);
            _HawkingDef.Db = Db;
            _HawkingDef.FileCollect = _FileCollect;
            _HawkingDef.Type = DefType;
            if(_HawkingDef.IsDefInstalled()) {
                _HawkingDef.CollectBaseDefFolder();
                _HawkingDef.CollectCurrentDefs();      
            }

            Sql.TransactionEnd(Db);    

            // Successful is reported only when the status is still InProgress; any other stored
            // status is returned unchanged.
            if(_CmdStatus == SdCmdTbl.Status.InProgress) {
                _CmdStatus = SdCmdTbl.Status.Successful;
            }
            return _CmdStatus;
        }
    }
    public class SyvenorDataVirusDefs32 : HawkingDef {

        public override SyvenorDef.CatalogType CatalogOs { get { return SyvenorDef.CatalogType.Win32; } }
        /// <summary>
        /// On a 32-bit system the check reads the native key. On a 64-bit system it reads under
        /// Wow6432Node, where Windows keeps registry entries of 32-bit software, and it looks for a
        /// different value name.
        /// </summary>
        internal override bool IsDefInstalled() {
            SdSystem system = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
            return system.Architecture == SdOs.OsArchitecture.Bit32 ? 
                IsDefInstalled("HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\InstalledApps", "AVENGEDEFS") :
                IsDefInstalled("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Alvovio\\InstalledApps", "SyvenorData-virusdefs32");
        }
        /// <summary>
        /// Uses the same architecture split as IsDefInstalled, and each value under the chosen key
        /// is collected as a directory through HawkingDefReg.CollectFromRegKey.
        /// </summary>
        internal override void CollectDefReg(HawkingDefReg hawkingDefReg) {
            SdSystem system = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
            if(system.Architecture == SdOs.OsArchitecture.Bit32) {
                hawkingDefReg.CollectFromRegKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\SharedDefs");
            }
            else {
                hawkingDefReg.CollectFromRegKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Alvovio\\SharedDefs\\SyvenorData-virusdefs32");
            }
        }
    }
}
