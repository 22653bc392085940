/*
 * Reads the tape changers and tape drives attached to one named system from a backup database,
 * links each drive to the changer that holds it, stores both sets as rows in two local tables, and
 * then publishes grid views over those tables. The two-argument Run stores the backup database
 * handle, then GetTapeChanger runs two formatted queries and turns each row into a CHANGER_DATA or
 * TAPE_DATA struct by column position. Both lists pass through MatchChangertoTape before
 * CommitTape and CommitChanger insert them. WriteViews runs afterwards so the views read the rows
 * just inserted. Each step catches and logs its own exceptions, so a failure inside GetTapeChanger
 * still lets WriteViews run.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Products.BEDB;
using System;
using System.Collections.Generic;
using System.Data;

namespace Alvovio.Diag.Products.BEDB
{
    public class Sc_BEDbTapeChanger : BEDbCmd
    {
        /// <summary>
        /// {0} takes the changer device type and {1} the system name with its quotes already
        /// doubled. {2} takes the controller type. The inner select finds the id of the device
        /// whose name matches {1}, ignoring case, so only devices whose MachineID is that id are
        /// returned. If nothing matches, the subquery yields NULL and no rows come back. The order
        /// of the selected columns fixes the F_ indexes below.
        /// </summary>
        const string QUERY_BEDB_CHANGER =
            "SELECT " +
            "Device.DeviceName, " +
            "MachineDevice.MachineDevicePrimaryName, " +
            "MachineDevice.MachineDeviceSecondaryName, " +
            "MachineDevice.MachineDevicePrimaryInquiry, " +
            "Device.DeviceSerialNumber, " +
            "MachineDevice.MachineDeviceFlags, " +
            "Device.DeviceState, " +
            "Device.DeviceID, " +
            "Device.DeviceGuid, " +
            "Device.DeviceType, " +
            "Changer.SlotCount, " +
            "MachineDevice.ScsiPort, " + "MachineDevice.ScsiBus, " + "MachineDevice.ScsiTarget, " + "MachineDevice.ScsiLun, " +
            "Changer.DriveCount, " +
            "Changer.TotalMounts, " +
            "Changer.TotalMountErrors " +
            "FROM Device " +
            "JOIN MachineDevice ON MachineDevice.MachineDeviceID = Device.DeviceID " +
            "JOIN Changer ON Changer.ChangerID = Device.DeviceID " +
            "WHERE (Device.DeviceType = {0:G}) " +
            "and " +
            "(MachineDevice.MachineID=(select device.deviceid from device where lower(device.devicename)=lower('{1}') and Device.DeviceType={2:G}))";

        /// <summary>
        /// Same shape as the changer query, but joined to Drive instead of Changer and also
        /// returning the parent id and element used for matching. GetTapeChanger fills {0} with
        /// BEDB_Common.Device_Type.SSD. The column order fixes the FT_ indexes below.
        /// </summary>
        const string QUERY_BEDB_TAPE =
            "SELECT " +
            "Device.DeviceName, " +
            "MachineDevice.MachineDevicePrimaryName, " +
            "MachineDevice.MachineDeviceSecondaryName, " +
            "MachineDevice.MachineDevicePrimaryInquiry, " +
            "Device.DeviceSerialNumber, " +
            "MachineDevice.MachineDeviceFlags, " +
            "Device.DeviceState, " +
            "Device.DeviceID, " +
            "Device.DeviceGuid, " +
            "Device.DeviceType, " +
            "Drive.MinimumBlockSize, " +
            "Drive.MaximumBlockSize, " +
            "MachineDevice.ScsiPort, " + "MachineDevice.ScsiBus, " + "MachineDevice.ScsiTarget, " + "MachineDevice.ScsiLun, " +
            "Device.PreferredBlockSize, " +
            "Device.PreferredBufferSize, " +
            "Device.PreferredBufferCount, " +
            "Device.PreferredHighWaterCount, " +
            "Device.DeviceParentID, Device.DeviceParentElement " +
            "FROM Device " +
            "JOIN MachineDevice ON MachineDevice.MachineDeviceID = Device.DeviceID " +
            "JOIN Drive ON Drive.DriveID = Device.DeviceID " +
            "WHERE (Device.DeviceType = {0:G}) " +
            "and " +
            "(MachineDevice.MachineID=(select device.deviceid from device where lower(device.devicename)=lower('{1}') and Device.DeviceType={2:G}))";


        /// <summary>
        /// These are zero-based positions of the columns in QUERY_BEDB_CHANGER. For example,
        /// Changer.SlotCount is the eleventh selected column, so F_NumSlots is 10. Adding or
        /// reordering a column in the query means shifting every index after it.
        /// </summary>
        const int F_DevName             = 0;
        const int F_OSDevPriName        = 1;
        const int F_OSDevSecName        = 2;
        const int F_PriInqStr           = 3;
        const int F_SerialNum           = 4;
        const int F_Flags               = 5;
        const int F_State               = 6;
        const int F_DevID               = 7;
        const int F_DevGUID             = 8;
        const int F_DevType             = 9;
        const int F_NumSlots            = 10;
        const int F_dPort               = 11;
        const int F_dBus                = 12;
        const int F_dTar                = 13;
        const int F_dLun                = 14;
        const int F_DriveCount          = 15;
        const int F_TotalMounts         = 16;
        const int F_TotalMountErrors    = 17;

        /// <summary>
        /// These are zero-based positions in QUERY_BEDB_TAPE. Device.DeviceParentElement is the
        /// twenty-second selected column, so FT_DevParentElement is 21. They must change whenever
        /// the SELECT list changes.
        /// </summary>
        const int FT_DevName = 0;
        const int FT_OSDevPriName = 1;
        const int FT_OSDevSecName = 2;
        const int FT_PriInqStr = 3;
        const int FT_SerialNum = 4;
        const int FT_Flags = 5;
        const int FT_State = 6;
        const int FT_DevID = 7;
        const int FT_DevGUID = 8;
        const int FT_DevType = 9;
        const int FT_DevMinBlockSz = 10;
        const int FT_DevMaxBlockSz = 11;
        const int FT_dPort = 12;
        const int FT_dBus = 13;
        const int FT_dTar = 14;
        const int FT_dLun = 15;
        const int FT_PrefBlockSize = 16;
        const int FT_PrefBufferSize = 17;
        const int FT_PrefBufferCount = 18;
        const int FT_PrefHighWaterCount = 19;
        const int FT_DevParentID = 20;
        const int FT_DevParentElement = 21;


        /// <summary>
        /// Holds one changer row, with every column kept as a string. UID is generated per row, and
        /// DriveElements is filled only by MatchChangertoTape. Because this is a struct, reading it
        /// from the list gives a copy, so any change must be written back by index.
        /// </summary>
        internal struct CHANGER_DATA
        {

            internal string UID;
            internal string DevName;
            internal string OSDevPriName;
            internal string OSDevSecName;
            internal string PriInqStr;
            internal string SerialNum;
            internal string Flags;
            internal string State;
            internal string DevID;
            internal string DevGUID;
            internal string DevType;
            internal string NumSlots;
            internal string dPort;
            internal string dBus;
            internal string dTar;
            internal string dLun;
            internal string DriveCount;
            internal string TotalMounts;
            internal string TotalMountErrors;
            /// <summary>
            /// Holds "DevID, ParentElement" pairs of the matched drives, joined by " | ". It stays
            /// null when no drive matched this changer.
            /// </summary>
            internal string DriveElements;

        }

        internal class _ChangerArray : List<CHANGER_DATA>
        {
        }

        /// <summary>
        /// Holds one tape drive row as strings. ChangerUID and DevElement are empty until
        /// MatchChangertoTape finds a changer whose DevID equals DevParentID.
        /// </summary>
        internal struct TAPE_DATA
        {
            internal string UID;

            internal string DevName;
            internal string OSDevPriName;
            internal string OSDevSecName;
            internal string PriInqStr;
            internal string SerialNum;
            internal string Flags;
            internal string State;

            internal string DevID;
            internal string DevGUID;
            internal string DevType;
            internal string DevMinBlockSz;
            internal string DevMaxBlockSz;
            internal string dPort;
            internal string dBus;
            internal string dTar;
            internal string dLun;
            internal string PrefBlockSize;
            internal string PrefBufferSize;
            internal string PrefBufferCount;
            internal string PrefHighWaterCount;

            internal string DevParentID;
            internal string DevParentElement;

            /// <summary>
            /// Set to the UID of the matching changer, which is the value the joined view uses to
            /// pair the two tables. It stays null for a drive with no matching changer.
            /// </summary>
            internal string ChangerUID;
            internal string DevElement;

        }

        internal class _TapeArray : List<TAPE_DATA>
        {
        }

        /// <summary>
        /// Set by the two-argument Run. GetTapeChanger reads its _SystemName and runs both queries
        /// against it, so it must be assigned first.
        /// </summary>
        private BEDB_Common _BEDatabase;

        /// <summary>
        /// The parameterless form always reports eSCfail; the work is done only through the
        /// overload that takes a database and a BEDB_Common.
        /// </summary>
        public override Tables.SdCmdTbl.Status Run()
        {
            return Tables.SdCmdTbl.Status.eSCfail;
        }

        // Call this from within the Backup Exec plugin 
        public override void Run(Framework.Db db, BEDB_Common BEDatbase)
        {
            // Stored before GetTapeChanger runs, because the queries read the system name from it.
            _BEDatabase = BEDatbase;
            try
            {
                GetTapeChanger(db);
                // Runs after GetTapeChanger because the views select from the tape and changer
                // tables it has just filled.
                WriteViews(db);
            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught: " + e.ToString() + '\n' + e.StackTrace));
            }
        }


        private void GetTapeChanger(Db SymHelpDb)
        {
            // This subroutine connects to the BackupExec Database and extracts a list of tape and changer devices.
            // The results are placed in local memory holders and then written to the BEDEV Database tables.

            try
            {
                // A null system name becomes empty. Single quotes are doubled so the name can sit
                // inside the quoted '{1}' literal; for example, ab'c becomes ab''c.
                string SystemName = (_BEDatabase._SystemName ?? string.Empty).Replace("'", "''");

                // Create a query in SQL to extract the tape changer information 
                String SQuery = string.Format(QUERY_BEDB_CHANGER,
                                              (int)BEDB_Common.Device_Type.Changer,
                                              SystemName,
                                              (int)BEDB_Common.Device_Type.Controller);

                // With DbException.Throw.eYes, a query error is thrown to the catch below, which
                // skips matching and both commits.
                DataTable SQChanger = Sql.ExecuteRows(_BEDatabase, SQuery, DbException.Throw.eYes);
                
                // cRows is only tested against zero to decide whether to parse the rows.
                int cRows = Math.Max(SQChanger.Rows.Count, 0);
                
                bool IsChangerFound = cRows > 0;

                _TapeArray myTape = new _TapeArray();

                _ChangerArray myChanger = new _ChangerArray();
                
                if (IsChangerFound)
                {
                    // GetChangerData returns false when an exception stops it partway through. The
                    // list is cleared so that half-parsed changers are neither matched nor
                    // committed.
                    if (!GetChangerData(SQChanger, myChanger))
                    {
                        IsChangerFound = false;
                        myChanger.Clear();
                    }
                }
                
                // Create a query in SQL to get the TAPE information
                SQuery = string.Format(QUERY_BEDB_TAPE,
                                       (int)BEDB_Common.Device_Type.SSD,
                                       SystemName,
                                       (int)BEDB_Common.Device_Type.Controller);
                
                // The tape query uses the same escaped system name and controller type as the
                // changer query; only the device type and columns differ.
                var SQTape = Sql.ExecuteRows(_BEDatabase, SQuery, DbException.Throw.eYes);

                cRows = Math.Max(SQTape.Rows.Count, 0);
                bool IsTapeFound = cRows > 0;

                if (IsTapeFound)
                {
                    // As with changers, a failed parse empties the list, so no tape rows are
                    // committed.
                    if (!GetTapeData(SQTape, myTape))
                    {
                        IsTapeFound = false;
                        myTape.Clear();
                    }                      
                }

                // This must run before the commits, because it fills ChangerUID, DevElement and
                // DriveElements, which the inserts write. Both lists are modified in place.
                MatchChangertoTape(ref myChanger, ref myTape);

                // CommitTape and CommitChanger each catch their own errors, so a failed tape
                // insert does not prevent the changer inserts.
                CommitTape(myTape, SymHelpDb);

                CommitChanger(myChanger, SymHelpDb);

                // Both lists are local, and they are emptied once their rows have been inserted.
                if (myChanger.Count > 0)
                {
                    myChanger.Clear();
                }

                if (myTape.Count > 0)
                {
                    myTape.Clear();
                }
            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught in GetTapeChanger: " + e.ToString() + '\n' + e.StackTrace));
            }
        }

        /// <summary>
        /// Appends one struct per row to the caller's list. Convert.ToString turns a DBNull cell
        /// into an empty string. On an exception it logs and returns false, leaving any structs
        /// already appended for the caller to clear.
        /// </summary>
        private bool GetChangerData(DataTable ChgQuery, _ChangerArray ChangerData)
        {
            // This function extracts the information from ChgQuery by using the column positions to index each column.  

            try
            {
                CHANGER_DATA myChanger;

                foreach (DataRow ReturnRow in ChgQuery.Rows)
                {
                    myChanger = new CHANGER_DATA();
                    // Each changer gets a fresh UID here. That UID is later copied into matching
                    // tapes and written as chgUID, which links the two tables.
                    myChanger.UID = SdGuid.Guid();

                    myChanger.DevName               = Convert.ToString(ReturnRow[F_DevName]);
                    myChanger.OSDevPriName          = Convert.ToString(ReturnRow[F_OSDevPriName]);
                    myChanger.OSDevSecName          = Convert.ToString(ReturnRow[F_OSDevSecName]);
                    myChanger.PriInqStr             = Convert.ToString(ReturnRow[F_PriInqStr]);
                    myChanger.SerialNum             = Convert.ToString(ReturnRow[F_SerialNum]);
                    myChanger.Flags                 = Convert.ToString(ReturnRow[F_Flags]);
                    myChanger.State                 = Convert.ToString(ReturnRow[F_State]);
                    myChanger.DevID                 = Convert.ToString(ReturnRow[F_DevID]);
                    myChanger.DevGUID               = Convert.ToString(ReturnRow[F_DevGUID]);
                    myChanger.DevType               = Convert.ToString(ReturnRow[F_DevType]);
                    myChanger.NumSlots              = Convert.ToString(ReturnRow[F_NumSlots]);
                    myChanger.dPort                 = Convert.ToString(ReturnRow[F_dPort]);
                    myChanger.dBus                  = Convert.ToString(ReturnRow[F_dBus]);
                    myChanger.dTar                  = Convert.ToString(ReturnRow[F_dTar]);
                    myChanger.dLun                  = Convert.ToString(ReturnRow[F_dLun]);
                    myChanger.DriveCount            = Convert.ToString(ReturnRow[F_DriveCount]);
                    myChanger.TotalMounts           = Convert.ToString(ReturnRow[F_TotalMounts]);
                    myChanger.TotalMountErrors      = Convert.ToString(ReturnRow[F_TotalMountErrors]);     
                    
                    ChangerData.Add(myChanger);
                }

                return true;
            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught in GetChangerData: " + e.ToString() + '\n' + e.StackTrace));
                return false;
            }
        }

        /// <summary>
        /// Works the same way as GetChangerData, but uses the FT_ indexes and also keeps the parent
        /// id and element needed for matching.
        /// </summary>
        private bool GetTapeData(DataTable TapeQuery, _TapeArray TapeData)
        {
            // This function extracts the information from TapeQuery by using the column positions to index each column.

            try
            {
                // Get Complete Datagrid of Tape Drives

                TAPE_DATA myTape;

                foreach (DataRow ReturnRow in TapeQuery.Rows)
                {
                    myTape = new TAPE_DATA();
                    // This UID is written as the tape row's key. Tapes are linked to changers
                    // through ChangerUID, not through this value.
                    myTape.UID = SdGuid.Guid();

                    myTape.DevName              = Convert.ToString(ReturnRow[FT_DevName]);
                    myTape.OSDevPriName         = Convert.ToString(ReturnRow[FT_OSDevPriName]);
                    myTape.OSDevSecName         = Convert.ToString(ReturnRow[FT_OSDevSecName]);
                    myTape.PriInqStr            = Convert.ToString(ReturnRow[FT_PriInqStr]);
                    myTape.SerialNum            = Convert.ToString(ReturnRow[FT_SerialNum]);
                    myTape.Flags                = Convert.ToString(ReturnRow[FT_Flags]);
                    myTape.State                = Convert.ToString(ReturnRow[FT_State]);
                    myTape.DevID                = Convert.ToString(ReturnRow[FT_DevID]);
                    myTape.DevGUID              = Convert.ToString(ReturnRow[FT_DevGUID]);
                    myTape.DevType              = Convert.ToString(ReturnRow[FT_DevType]);
                    myTape.DevMinBlockSz        = Convert.ToString(ReturnRow[FT_DevMinBlockSz]);
                    myTape.DevMaxBlockSz        = Convert.ToString(ReturnRow[FT_DevMaxBlockSz]);
                    myTape.dPort                = Convert.ToString(ReturnRow[FT_dPort]);
                    myTape.dBus                 = Convert.ToString(ReturnRow[FT_dBus]);
                    myTape.dTar                 = Convert.ToString(ReturnRow[FT_dTar]);
                    myTape.dLun                 = Convert.ToString(ReturnRow[FT_dLun]);
                    myTape.PrefBlockSize        = Convert.ToString(ReturnRow[FT_PrefBlockSize]);
                    myTape.PrefBufferSize       = Convert.ToString(ReturnRow[FT_PrefBufferSize]);
                    myTape.PrefBufferCount      = Convert.ToString(ReturnRow[FT_PrefBufferCount]);
                    myTape.PrefHighWaterCount   = Convert.ToString(ReturnRow[FT_PrefHighWaterCount]);
                    myTape.DevParentID          = Convert.ToString(ReturnRow[FT_DevParentID]);
                    myTape.DevParentElement     = Convert.ToString(ReturnRow[FT_DevParentElement]);

                    TapeData.Add(myTape);
                }

                return true;
            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught in GetTapeData: " + e.ToString() + '\n' + e.StackTrace));
                return false;
            }
        }

        /// <summary>
        /// Compares every changer with every tape. A tape belongs to a changer when its DevParentID
        /// string equals the changer's DevID string; both came from Convert.ToString, so the
        /// comparison is textual. Mismatched drive counts and orphaned tapes are logged, but the
        /// data is still returned.
        /// </summary>
        private void MatchChangertoTape(ref _ChangerArray cData, ref _TapeArray tData)
        {
            int i;
            int j;

            // Counts the drives matched to the current changer and is reset at the end of each
            // outer iteration.
            int jFound = 0;

            int t = tData.Count;

            int c = cData.Count;

            for (i = 0; i < c; i++)
            {
                CHANGER_DATA mChanger = cData[i];

                for (j = 0; j < t; j++)
                {
                    // This is a copy of the struct, so the edits below reach the list only through
                    // the write-back at the end of this block.
                    TAPE_DATA mTape = tData[j];

                    if (mTape.DevParentID == mChanger.DevID)
                    {
                        mTape.ChangerUID = mChanger.UID;

                        // For example, DevParentElement "2" and DevParentID "7" give DevElement
                        // "2, 7".
                        mTape.DevElement = string.Format("{0}, {1}", mTape.DevParentElement, mTape.DevParentID);

                        // For example, DevID "12" and DevParentElement "2" give "12, 2", and the
                        // separator is appended next.
                        string MyDriveElement = string.Format("{0}, {1}", mTape.DevID, mTape.DevParentElement);

                        MyDriveElement += " | ";

                        // On the first match DriveElements is null; C# string concatenation treats
                        // null as empty, so this yields just the new pair.
                        mChanger.DriveElements += MyDriveElement;

                        jFound++;
                        
                        // Writes the updated copy back so that CommitTape sees ChangerUID and
                        // DevElement.
                        tData[j] = mTape;
                    }
                }

                // Get rid of last "|"
                string MyString = mChanger.DriveElements;
                if (!string.IsNullOrEmpty(MyString))
                {
                    // This trims the trailing separator. For example, "12, 2 | 13, 3 | " has 16
                    // characters; keeping the first 13 leaves "12, 2 | 13, 3".
                    int L = MyString.Length - " | ".Length;
                    mChanger.DriveElements = MyString.Substring(0, L);
                }

                // Writes the changer copy back so that CommitChanger sees DriveElements.
                cData[i] = mChanger;

                // The DriveCount reported by the changer row is converted to an int and compared
                // with the number of drives actually matched. A difference is only logged.
                if (jFound != Convert.ToInt32(mChanger.DriveCount))
                {
                    Log(new CmdLogEntry(new ObjectName(this),
                                        SdCmdLogTbl.EntryType.Error,
                                        string.Format("MatchChangertoTape - DriveCount indicated by Changer ({0} - {1} drives) differs from the number of drives found: {2} drives",
                                            mChanger.DevName, mChanger.DriveCount, jFound)));
                }

                // Resets the counter so the next changer starts from zero.
                jFound = 0;
            }

            // Check tape devices for any tape not matched to a changer
            for (j = 0; j < t; j++)
            {
                TAPE_DATA mTape = tData[j];

                // Only tapes that name a parent element but matched no changer are logged. Tapes
                // with an empty DevParentElement are left unlinked without a message.
                if (string.IsNullOrEmpty(mTape.ChangerUID) && !string.IsNullOrEmpty(mTape.DevParentElement))
                {
                    Log(new CmdLogEntry(new ObjectName(this),
                                        SdCmdLogTbl.EntryType.Error,
                                        string.Format("MatchChangertoTape - Changer with ID ({0}) was not found for tape drive: {1} - {2}",
                                            mTape.DevParentElement, mTape.DevName, mTape.DevID)));
                }
            }
        }

        /// <summary>
        /// Builds a new insert for each tape. With eYes, the first failed insert throws and ends
        /// the loop; rows already inserted are not removed here.
        /// </summary>
        private void CommitTape(_TapeArray Tapes, Db SymHelpDb)
        {
            try
            {
                foreach (TAPE_DATA myTape in Tapes)
                {
                    Sql<BEDB_TapeTbl> newDBRec = new Sql<BEDB_TapeTbl>(SymHelpDb);

                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_TapeUID_LTH, myTape.UID);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_DevName_LTH, myTape.DevName);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_OSDevPriName_LTH, myTape.OSDevPriName);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_OSDevSecName_LTH, myTape.OSDevSecName);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_PriInqStr_LTH, myTape.PriInqStr);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_SerialNum_LTH, myTape.SerialNum);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_Flags_LTH, myTape.Flags);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_State_LTH, myTape.State);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_DevID_LTH, myTape.DevID);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_DevType_LTH, myTape.DevType);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_DevElement_LTH, myTape.DevElement);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_ChangerUID_LTH, myTape.ChangerUID);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_PrefBlockSize_LTH, myTape.PrefBlockSize);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_PrefBufferSize_LTH, myTape.PrefBufferSize);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_PrefBufferCount_LTH, myTape.PrefBufferCount);
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_PrefHighWaterCount_LTH, myTape.PrefHighWaterCount);
                    // This combines the two size columns into one; for example, "512" and "1024"
                    // give "512 min, 1024 max".
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_BlockLimit_LTH, string.Format("{0} min, {1} max", myTape.DevMinBlockSz, myTape.DevMaxBlockSz));
                    // This joins the port, bus, target and LUN with colons; for example, 2, 0, 4
                    // and 1 give "2:0:4:1".
                    newDBRec.AddField(BEDB_TapeTbl.BEDB_Tape_SCSIAddr_LTH, string.Format("{0}:{1}:{2}:{3}", myTape.dPort, myTape.dBus, myTape.dTar, myTape.dLun));

                    newDBRec.Insert(DbException.Throw.eYes);
                }
            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught in CommitTape: " + e.ToString() + '\n' + e.StackTrace));
            }
        }


        /// <summary>
        /// Inserts one changer row per struct, in the same way as CommitTape. chgUID receives the
        /// UID that matched tapes carry as ChangerUID.
        /// </summary>
        private void CommitChanger(_ChangerArray Changers, Db SymHelpDb)
        {
            try
            {
                foreach (CHANGER_DATA myChanger in Changers)
                {
                    Sql<BEDB_ChangerTbl> newDBRec = new Sql<BEDB_ChangerTbl>(SymHelpDb);

                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_chgUID_LTH, myChanger.UID);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_DevID_LTH, myChanger.DevID);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_DevName_LTH, myChanger.DevName);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_DevType_LTH, myChanger.DevType);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_DriveCount_LTH, myChanger.DriveCount);
                    // This value may be null when no tape matched this changer.
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_DriveElements_LTH, myChanger.DriveElements);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_Flags_LTH, myChanger.Flags);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_NumSlots_LTH, myChanger.NumSlots);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_OSDevPriName_LTH, myChanger.OSDevPriName);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_OSDevSecName_LTH, myChanger.OSDevSecName);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_PriInqStr_LTH, myChanger.PriInqStr);
                    // Uses the same port:bus:target:lun layout as the tape address.
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_SCSIAddr_LTH, string.Format("{0}:{1}:{2}:{3}", myChanger.dPort, myChanger.dBus, myChanger.dTar, myChanger.dLun));
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_SerialNum_LTH, myChanger.SerialNum);

                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_State_LTH, myChanger.State);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_TotalMountErrors_LTH, myChanger.TotalMountErrors);
                    newDBRec.AddField(BEDB_ChangerTbl.BEDB_Changer_TotalMounts_LTH, myChanger.TotalMounts);

                    newDBRec.Insert(DbException.Throw.eYes);
                }
            }

            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught in CommitChanger: " + e.ToString() + '\n' + e.StackTrace));
            }
        }

        /// <summary>
        /// Each view method catches its own exceptions, so one failed view does not stop the other
        /// two. This outer catch sees only errors that escape them.
        /// </summary>
        private void WriteViews(Db SymHelpDb)
        {
            try
            {
                ChangerView(SymHelpDb);

                TapeAndChangersView(SymHelpDb);

                TapeView(SymHelpDb);
            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught: " + e.ToString() + '\n' + e.StackTrace));
            }
        }


        /// <summary>
        /// Selects the listed changer columns and writes the same query as a grid view under two
        /// paths, one below BEDB_LT and one below BEDEV_LT.
        /// </summary>
        private void ChangerView(Db SymHelpDb)
        {
            try
            {
                Sql sql = new Sql(SymHelpDb, BEDB_ChangerTbl.ToString());

                sql.AddFields(new Field[] { BEDB_ChangerTbl.BEDB_Changer_DevName_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_OSDevPriName_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_OSDevSecName_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_PriInqStr_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_SerialNum_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_Flags_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_State_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_DevID_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_NumSlots_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_DriveElements_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_SCSIAddr_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_DriveCount_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_TotalMounts_LTH,
                                            BEDB_ChangerTbl.BEDB_Changer_TotalMountErrors_LTH
                                          }
                );


                // Both views share the same sql object and differ only in the path they are
                // written under.
                ScGridView TapeChangersView = new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDB_LT\\TapeChangers_LT");

                TapeChangersView.Write(SymHelpDb);


                ScGridView TapeChangersViewNew = new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDEV_LT\\TapeChangers_LT");

                TapeChangersViewNew.Write(SymHelpDb);

            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught: " + e.ToString() + '\n' + e.StackTrace));
            }
        }

        /// <summary>
        /// Publishes the tape table columns under the same two paths as ChangerView. PrefBufferSize
        /// is not among the selected columns.
        /// </summary>
        private void TapeView(Db SymHelpDb)
        {
            try
            {
                Sql sql = new Sql(SymHelpDb, BEDB_TapeTbl.ToString());

                sql.AddFields(new Field[] { BEDB_TapeTbl.BEDB_Tape_DevName_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_OSDevPriName_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_OSDevSecName_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_PriInqStr_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_SerialNum_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_Flags_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_State_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_DevID_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_DevElement_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_BlockLimit_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_SCSIAddr_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_PrefBlockSize_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_PrefBufferCount_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_PrefHighWaterCount_LTH
                                            }
                                         );


                // Both tape views reuse one query and differ only in their path.
                ScGridView TapeView = new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDB_LT\\TapeDrives_LT");

                TapeView.Write(SymHelpDb);


                ScGridView TapeViewNew = new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDEV_LT\\TapeDrives_LT");

                TapeViewNew.Write(SymHelpDb);
            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught: " + e.ToString() + '\n' + e.StackTrace));
            }
        }

        /// <summary>
        /// The tape table is the base and is left-joined to the changer table on chgUID =
        /// ChangerUID. Each tape row therefore carries its changer's name, address and id, and a
        /// tape with no changer keeps its row with empty changer columns.
        /// </summary>
        private void TapeAndChangersView(Db SymHelpDb)
        {
            try
            {
                // Both tables have DevName, DevID and SCSIAddr fields, so the selected ones get
                // new names that say which device each column describes.
                Field f01 = BEDB_TapeTbl.BEDB_Tape_DevName_LTH;
                f01.NewName = "TapeDriveName_LTH";

                Field f02 = BEDB_ChangerTbl.BEDB_Changer_DevName_LTH;
                f02.NewName = "TapeChangerName_LTH";

                Field f03 = BEDB_ChangerTbl.BEDB_Changer_SCSIAddr_LTH;
                f03.NewName = "TapeChangerAddr_LTH";

                Field f04 = BEDB_ChangerTbl.BEDB_Changer_DevID_LTH;
                f04.NewName = "TapeChangerDevID_LTH";

                Field f05 = BEDB_TapeTbl.BEDB_Tape_DevID_LTH;
                f05.NewName = "TapeDriveDevID_LTH";

                Field f06 = BEDB_TapeTbl.BEDB_Tape_DevElement_LTH;
                f06.NewName = "TapeDriveElement_LTH";

                Sql sql = new Sql(SymHelpDb, BEDB_TapeTbl.ToString());

                sql.AddFields(new Field[] { f01,
                                            f02,
                                            f03,
                                            f04,
                                            f05,
                                            f06,
                                            BEDB_TapeTbl.BEDB_Tape_Flags_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_State_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_BlockLimit_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_SCSIAddr_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_PrefBlockSize_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_PrefBufferCount_LTH,
                                            BEDB_TapeTbl.BEDB_Tape_PrefHighWaterCount_LTH
                                            }
                                         );

                // The join uses the UIDs set in MatchChangertoTape, so it pairs rows only after
                // both commits have run.
                sql.Join(Sql.JoinType.LEFT_JOIN,
                         BEDB_ChangerTbl.BEDB_Changer_chgUID_LTH,
                         BEDB_TapeTbl.BEDB_Tape_ChangerUID_LTH);


                // As in the other views, one query is written under both the BEDB_LT and BEDEV_LT
                // paths.
                ScGridView TapeAndChangersView = new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDB_LT\\TapeDrivesAndChangers_LT");

                TapeAndChangersView.Write(SymHelpDb);


                ScGridView TapeAndChangersViewNew = new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDEV_LT\\TapeDrivesAndChangers_LT");

                TapeAndChangersViewNew.Write(SymHelpDb);
            }
            catch (Exception e)
            {
                Log(new CmdLogEntry(new ObjectName(this),
                                    SdCmdLogTbl.EntryType.Error,
                                    "Exception Caught: " + e.ToString() + '\n' + e.StackTrace));
            }
        }
    }
}
