/*
 * Reads backup-server configuration data from its SQL Server database and copies it into the
 * diagnostics database. BEDB_Common finds the server and instance names in the Windows registry
 * and opens an integrated-security connection in its constructor. ScBEDB holds that one connection
 * and passes it to each BEDbCmd in its list, inside a single transaction on the diagnostics Db.
 * Sc_BEDbBtoD queries the backup-to-disk devices that belong to the local machine, then reads each
 * device's details, inserts one BEDB_BtoDTbl row per detail row, and finally registers grid views
 * over that table.
 */
namespace Alvovio.Diag.Products.BEDB
{
    using System;
    using System.Diagnostics;
    using System.Data;
    using Alvovio.Diag;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag.Tables;
    using System.Windows.Markup;
    using System.Collections.Generic;
    using Alvovio.Diag.Os;
    using Alvovio.Diag.Framework.Win;

    /// <summary>
    /// Opens its connection while being constructed, so a ScBEDB and every command it runs share
    /// one open source connection.
    /// </summary>
    public class BEDB_Common : CommonDb
    {
        /// <summary>
        /// Reports the connection state held by CommonDb; because the constructor swallows
        /// failures, this is how a caller can tell whether the connection actually opened.
        /// </summary>
        public System.Data.ConnectionState DB_State
        {
            get
            {
                return base.State;
            }
            private set
            {
            }
        }

        #region DEVICE MASKS AND FLAGS
        /// <summary>
        /// Values of the Device.DeviceType column; Sc_BEDbBtoD passes 5 (backup to disk) and 1
        /// (machine) into its device query.
        /// </summary>
        public const int DEVICE_TYPE_UNKNOWN = 0;
        public const int DEVICE_TYPE_MACHINE = 1;
        public const int DEVICE_TYPE_DRIVE = 2;
        public const int DEVICE_TYPE_CHANGER = 3;
        public const int DEVICE_TYPE_VAULT = 4;
        public const int DEVICE_TYPE_BACKUP_TO_DISK = 5;
        public const int DEVICE_TYPE_DEVICE_POOL = 6;
        public const int DEVICE_TYPE_DEVICE_POOL_REMOVABLE_DISK = 7;
        public const int DEVICE_TYPE_DEVICE_POOL_TAPE_CARTRIDGE = 8;

        /// <summary>
        /// Device types the queries select by: the machine (controller) that owns the devices, a
        /// tape drive (sequential storage device) and a changer.
        /// </summary>
        public enum Device_Type
        {
            Controller = DEVICE_TYPE_MACHINE,
            SSD = DEVICE_TYPE_DRIVE,
            Changer = DEVICE_TYPE_CHANGER
        }

        /// <summary>
        /// Bit flags that are combined in Device.DeviceState; for example 0x5 means paused and
        /// enabled, so IsDeviceStatePaused and IsDeviceStateEnabled both return true.
        /// </summary>
        public const uint DEVICE_STATE_SUSPEND_JOB_SUBMISSION = 0x10;
        public const uint DEVICE_STATE_SUSPEND_JOB_PROCESSING = 0x8;
        public const uint DEVICE_STATE_PAUSED = 0x4;
        public const uint DEVICE_STATE_ONLINE = 0x2;
        public const uint DEVICE_STATE_ENABLED = 0x1;

        /// <summary>
        /// High bits of BackupToDisk.BackupToDiskFeatures; FeatureToType tests only the
        /// removable-media bit.
        /// </summary>
        public const uint BACKUP_TO_DISK_FEATURE_REMOVABLE_MEDIA = 0x80000000;
        public const uint BACKUP_TO_DISK_FEATURE_READONLY_DEVICE = 0x40000000;
        public const uint BACKUP_TO_DISK_FEATURE_AUTO_SLOT_DISMOUNT = 0x20000000;

        public const uint ADAMM_STORAGE_TYPE_UNKNOWN = (0x00000000);
        public const uint ADAMM_STORAGE_TYPE_FIXED_B2D = (0x00000001);
        public const uint ADAMM_STORAGE_TYPE_TAPE_CARTRIDGE = (0x00000002);
        public const uint ADAMM_STORAGE_TYPE_DISK_CARTRIDGE = (0x00000004);
        public const uint ADAMM_STORAGE_TYPE_CLOUD = (0x00000008);
        public const uint ADAMM_STORAGE_TYPE_DISK = (0x0000000A);
        public const uint ADAMM_STORAGE_TYPE_SPN = (0x00000010);

        #endregion
        /// <summary>
        /// Key and value names read under HKEY_LOCAL_MACHINE by GetConnectionString; a missing
        /// instance value falls back to BEDB_DEFAULT_INST and a missing server value falls back to
        /// the machine name.
        /// </summary>
        private const string REG_BEDB_KEY = @"SOFTWARE\Alvovio\Backup Exec For Windows\BEDatabase";
        private const string REG_BEDB_INSTANCE = "Server Database Instance Name";
        private const string BEDB_DEFAULT_INST = "BKUPEXEC";
        private const string REG_BEDB_SERVER = "Server Database Server Name";

        /// <summary>
        /// FMT_SCSI_ADDR joins port, bus, target and LUN in that order, so port 2, bus 0, target 1,
        /// LUN 0 gives "2:0:1:0"; FMT_DEV_GUID gives "12, {guid}" from a device id and a GUID.
        /// </summary>
        public const string FMT_SCSI_ADDR = "{0}:{1}:{2}:{3}";
        public const string FMT_DEV_GUID = "{0}, {1}";
        public const string FMT_DEV_ELEMENT = "{0}, {1}";
        public const string FMT_ELEMENT_DELIM = " | ";
        public const string FMT_BLOCK_LIMIT = "{0} min, {1} max";
        public const string FMT_SCSI_ADDR_STR = "{0}:{1}:{2}:{3}";

        /// <summary>
        /// {0} is the SQL Server host and {1} the instance, giving for example
        /// "SERVER=HOST\BKUPEXEC;DATABASE=BEDB;..."; integrated security logs on with the Windows
        /// account of the running process.
        /// </summary>
        private const string SQL_CONNECT_STR = "SERVER={0}\\{1};DATABASE=BEDB;Integrated Security=true;App=SymDiag";
        /// <summary>
        /// Set in the constructor; Sc_BEDbBtoD matches it case-insensitively against
        /// Device.DeviceName to find this machine's devices.
        /// </summary>
        public string _SystemName = "";
        /// <summary>
        /// Any exception from the registry or the open is swallowed, so construction always
        /// succeeds; _SystemName may already be set even though no connection was opened.
        /// </summary>
        public BEDB_Common()
        {
            try
            {
                _SystemName = this.GetSystemName();
                string connectString = this.GetConnectionString();
                // An empty string means HKEY_LOCAL_MACHINE could not be opened; in that case no
                // open is attempted.
                if (!string.IsNullOrEmpty(connectString))
                {
                    this.OpenMSSQLWithConnectString(connectString);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Closes a still-open connection when the garbage collector finalizes the object; errors
        /// are ignored because an exception escaping a finalizer would terminate the process.
        /// </summary>
        ~BEDB_Common()
        {
            try
            {
                if (this.State != System.Data.ConnectionState.Closed)
                {
                    this.Close();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds the connection string from two registry values, filling in defaults for the ones
        /// that are missing; the only empty result is when the registry hive cannot be opened.
        /// </summary>
        private string GetConnectionString()
        {
            string connectString = "";
            string dbInstance = "";
            string sqlServerInstance = "";

            Framework.Win.RegKey localMachineKey = null;
            if (!Framework.Win.RegKey.TryOpen(RegHive.LocalMachine, SystemView.Default, out localMachineKey))
            {
                return connectString;
            }
            Framework.Win.RegKey bePortsRegKey = localMachineKey.OpenSubkey(REG_BEDB_KEY);

            dbInstance = bePortsRegKey.GetStringValue(REG_BEDB_INSTANCE, "");
            if (String.IsNullOrEmpty(dbInstance))
            {
                dbInstance = BEDB_DEFAULT_INST;
            }

            sqlServerInstance = bePortsRegKey.GetStringValue(REG_BEDB_SERVER, "");
            if (String.IsNullOrEmpty(sqlServerInstance))
            {
                sqlServerInstance = GetSystemName();
            }

            // For example, with no registry values on machine HOST, this gives
            // "SERVER=HOST\BKUPEXEC;DATABASE=BEDB;Integrated Security=true;App=SymDiag".
            connectString = String.Format(BEDB_Common.SQL_CONNECT_STR, sqlServerInstance, dbInstance);

            return connectString;
        }

        /// <summary>
        /// Get the systemname
        /// </summary>
        /// <returns>returns the systemname on which the BE is installed</returns>
        public string GetSystemName()
        {
            return System.Environment.MachineName;
        }
		
    }

    /// <summary>
    /// ScBEDB calls SetDb and then Run(db, BEDatbase) on each command; db is the diagnostics output
    /// database, and BEDatbase is the shared source connection.
    /// </summary>
    public abstract class BEDbCmd : ScriptCmd
    {
        public abstract void Run(Db db, BEDB_Common BEDatbase);

        /// <summary>
        /// The collector that runs the command hands it its database, where the command logs.
        /// </summary>
        internal void SetDb(Db db) { Db = db; }
    }

    /// <summary>
    /// Lets child elements written in markup fill BEDB_Commands directly.
    /// </summary>
    [ContentProperty("BEDB_Commands")]
    public class ScBEDB : Collector
    {

        /// <summary>
        /// Commands run in list order, and the list is filled from markup.
        /// </summary>
        public List<BEDbCmd> BEDB_Commands { get; private set; }
        /// <summary>
        /// Created once in the constructor and handed to every command, so all queries go over the
        /// same connection.
        /// </summary>
        BEDB_Common BE_Database;
        /// <summary>
        /// Starts as Warning and Run turns it into Success; command exceptions are only logged and
        /// do not change it.
        /// </summary>
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.Warning;

        protected override bool AddNameToSource
        {
            get { return true; }
        }

        public ScBEDB()
        {
            BE_Database = new BEDB_Common();
            this.BEDB_Commands = new List<BEDbCmd>();
        }
        ~ScBEDB()
        {
        }

        /// <summary>
        /// Runs every command inside one transaction on Db and returns the collector status.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            // The begin call here and the end call after the loop bracket all the inserts every
            // command makes.
            Sql.TransactionBegin(Db);

            foreach (BEDbCmd cmd in BEDB_Commands)
            {
                try
                {
                    // Done before Run so that Log calls made inside the command write to this
                    // collector's Db.
                    cmd.SetDb(Db);
                    cmd.Run(Db, BE_Database);
                }
                catch (Exception ex)
                {
                    // Logs the failure as an error under the collector's name, and the loop goes
                    // on to the next command.
                    CmdLogEntry entry = new CmdLogEntry(
                        new ObjectName(this),
                        SdCmdLogTbl.EntryType.Error,
                        "Exception Caught: " + ex.ToString());
                    Log(entry);
                }
            }

            if (_CmdStatus == SdCmdTbl.Status.Warning)
            {
                _CmdStatus = SdCmdTbl.Status.Success;
            }

            Sql.TransactionEnd(Db);

            return _CmdStatus;
        }
    }   

    /// <summary>
    /// Writes one BEDB_BtoDTbl row for each backup-to-disk detail row found for the devices of the
    /// local machine, then publishes the table as grid views.
    /// </summary>
    public class Sc_BEDbBtoD : BEDbCmd
    {
        /// <summary>
        /// {0} is the device type, {1} the machine name and {2} the machine type; the subselect
        /// finds the machine's DeviceID by case-insensitive name, and the first four columns come
        /// out in the order of the F* indexes.
        /// </summary>
        private const string QUERY_BTOD_DEV =
            "SELECT Device.DeviceName, Device.DeviceState, Device.DeviceID, Device.DeviceGuid, MachineDevice.MachineDeviceID "
            + "from Device JOIN MachineDevice ON MachineDevice.MachineDeviceID = Device.DeviceID "
            + "where Device.DeviceType={0} "
            + "and (MachineDevice.MachineID=(select device.deviceid from device where lower(device.devicename)=lower('{1}') and Device.DeviceType={2}))";

        /// <summary>
        /// All three {0} placeholders take the same device id; the selected columns come out in the
        /// order of the d* indexes, 0 through 10.
        /// </summary>
        private const string QUERY_BTOD_DATA =
            "SELECT MachineDevice.SCSIPort, MachineDevice.SCSIBUS, MachineDevice.SCSITARGET, MachineDevice.SCSILUN, "
                 + "BackupToDisk.MaxFileMegabytes, BackupToDisk.MaxBackupSets, BackupToDisk.ReservedDiskMegabytes, BackupToDisk.BackupToDiskFeatures, "
                 + "BackupToDiskFolder.FolderPath, BackupToDiskFolder.MaxConcurrentAccess, BackupToDisk.BackupToDiskProperties "
                 + "from MachineDevice, BackupToDisk, BackupToDiskFolder where "
                 + "(MachineDeviceID={0}) and (BackupToDiskFolder.BackupToDiskID={0}) and (BackupToDisk.BackupToDiskID={0})";

        private const int FDevName = 0;
        private const int FDevState = 1;
        private const int FDevID = 2;
        private const int FDevGuid = 3;

        private const int dPort = 0;
        private const int dBus = 1;
        private const int dTar = 2;
        private const int dLun = 3;
        private const int dMFMB = 4;
        private const int dMBS = 5;
        private const int dReserv = 6;
        private const int dFeature = 7;
        private const int dPath = 8;
        private const int dMCA = 9;
        private const int dProp = 10;

        /// <summary>
        /// The parameterless Run reports Success without doing anything; ScBEDB calls the
        /// two-argument overload, which does the work.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            return SdCmdTbl.Status.Success;
        }

        /// <summary>
        /// Data is inserted before the views are written, so the views are built over a filled
        /// table.
        /// </summary>
        public override void Run(Db db, BEDB_Common BEDatbase)
        {
            try
            {
                GetAndWriteData(db, BEDatbase);
                WriteViews(db);
            }
            catch (Exception ex)
            {
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught in Run: " + ex.ToString() + '\n' + ex.StackTrace));
            }
        }

        private void GetAndWriteData(Db SymHelpDb, BEDB_Common _BEDatabase)
        {
            try
            {
                // 5 is DEVICE_TYPE_BACKUP_TO_DISK and 1 is DEVICE_TYPE_MACHINE; doubling
                // apostrophes keeps a name such as O'Host inside the quoted literal as O''Host,
                // and a null name becomes empty.
                string query = String.Format(
                   QUERY_BTOD_DEV,
                   5,
                   (_BEDatabase._SystemName ?? "").Replace("'", "''"),
                   1);

                DataTable deviceData = Sql.ExecuteRows(_BEDatabase, query);

                // Each device triggers a second query; a device with no matching MachineDevice,
                // BackupToDisk and folder rows inserts nothing.
                foreach (DataRow deviceRow in deviceData.Rows)
                {
                    string devName = Convert.ToString(deviceRow[FDevName]);
                    string devGUID = Convert.ToString(deviceRow[FDevGuid]);
                    // Convert.ToUInt32 throws on DBNull or on values outside the UInt32 range, and
                    // because the only catch is outside the loop, such a throw ends the loop and
                    // leaves the remaining devices unwritten.
                    UInt32 devState = Convert.ToUInt32(deviceRow[FDevState]);
                    UInt32 devID = Convert.ToUInt32(deviceRow[FDevID]);

                    query = String.Format(
                        QUERY_BTOD_DATA,
                        devID);
                    DataTable BtoDData = Sql.ExecuteRows(_BEDatabase, query);

                    foreach (DataRow BtoDRow in BtoDData.Rows)
                    {
                        Sql<BEDB_BtoDTbl> sql = new Sql<BEDB_BtoDTbl>(SymHelpDb);
                        // Each inserted row gets a new GUID as its key.
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_BtoDUID_LTH, SdGuid.Guid());
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_DevName_LTH, devName);
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_DevPath_LTH, Convert.ToString(BtoDRow[dPath]));
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_MaxFileSz_LTH, Convert.ToInt32(BtoDRow[dMFMB]));
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_MaxBUSets_LTH, Convert.ToInt32(BtoDRow[dMBS]));
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_DiskReserve_LTH, Convert.ToInt32(BtoDRow[dReserv]));
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_MaxConcurrent_LTH, Convert.ToInt32(BtoDRow[dMCA]));
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_Paused_LTH, IsDeviceStatePaused(devState));
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_Enabled_LTH, IsDeviceStateEnabled(devState));
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_BtoDType_LTHD, FeatureToType(Convert.ToUInt32(BtoDRow[dFeature])));
                        // For example, port 2, bus 0, target 1 and LUN 0 are stored as "2:0:1:0".
                        sql.AddField((BEDB_BtoDTbl.BEDB_BtoD_SCSIAddr_LTH), string.Format(BEDB_Common.FMT_SCSI_ADDR,
                            Convert.ToString(BtoDRow[dPort]),
                            Convert.ToString(BtoDRow[dBus]),
                            Convert.ToString(BtoDRow[dTar]),
                            Convert.ToString(BtoDRow[dLun])));
                        // For example, device id 12 is stored as "12, " followed by its DeviceGuid
                        // text.
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_DevGUID_LTH, string.Format(BEDB_Common.FMT_DEV_GUID, Convert.ToString(devID), Convert.ToString(devGUID)));
                        // For a numeric column, any nonzero BackupToDiskProperties value is stored
                        // as true.
                        sql.AddField(BEDB_BtoDTbl.BEDB_BtoD_AllocateMaxSz_LTH, Convert.ToBoolean(BtoDRow[dProp]));
                        sql.Insert();
                    }
                }

            }
            catch (Exception ex)
            {
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught in GetAndWriteData: " + ex.ToString() + '\n' + ex.StackTrace));
            }
        }
        /// <summary>
        /// prased to determine if device state ENABLED
        /// </summary>
        /// <param name="state"> the Database DeviceState field </param>
        /// <returns>bool</returns>
        private bool IsDeviceStateEnabled(UInt32 state)
        {
            // Tests bit 0x1 only: a state of 0x3 (enabled and online) gives true, and 0x4 gives
            // false.
            return ((BEDB_Common.DEVICE_STATE_ENABLED & state) != 0);
        }
        /// <summary>
        /// parsed to determine is device State is Paused
        /// </summary>
        /// <param name="state">the Database DeviceState field</param>
        /// <returns>bool</returns>
        private bool IsDeviceStatePaused(UInt32 state)
        {
            // Tests bit 0x4 only: a state of 0x5 gives true, and 0x1 gives false.
            return ((BEDB_Common.DEVICE_STATE_PAUSED & state) != 0);
        }
        /// <summary>
        /// Sets the BackUp To Disk type
        /// </summary>
        /// <param name="featType">Features filed of the selected device</param>
        /// <returns>a string BackupToDisk type</returns>
        private string FeatureToType(UInt32 featType)
        {
            // Only the top bit decides: 0xA0000000 gives "Removable_LT", while 0x40000000 or 0
            // gives "Standard_LT".
            if ((featType & BEDB_Common.BACKUP_TO_DISK_FEATURE_REMOVABLE_MEDIA) != 0)
                return "Removable_LT";
            else return "Standard_LT";
        }

        private void WriteViews(Db SymHelpDb)
        {
            try
            {
                // The view shows these columns in this order, and the same query is published at
                // two places in the report tree, under BEDB_LT and under BEDEV_LT.
                Sql sql = new Sql(SymHelpDb, BEDB_BtoDTbl.ToString());
                sql.AddFields(
                    BEDB_BtoDTbl.BEDB_BtoD_SCSIAddr_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_DevName_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_DevPath_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_BtoDType_LTHD,
                    BEDB_BtoDTbl.BEDB_BtoD_Paused_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_Enabled_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_MaxFileSz_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_AllocateMaxSz_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_MaxBUSets_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_DiskReserve_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_MaxConcurrent_LTH,
                    BEDB_BtoDTbl.BEDB_BtoD_DevGUID_LTH);
                new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDB_LT\\BtoD_LT").Write(SymHelpDb);
                new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDEV_LT\\BtoD_LT").Write(SymHelpDb);
            }
            catch (Exception ex)
            {
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught WriteViews: " + ex.ToString() + '\n' + ex.StackTrace));
            }
        }
    }
}
