/*
 * Holds the Sylink debug registry values. RegValueList carries the level combo box and three
 * tuning values shown to the user, and _NotDisplayedList carries the DumpSylink path. Both
 * EnableDefaultDebug and Write end in WriteSylinkLogLocation, which creates a dump log path when
 * none was read and records the path in the app database under DumpSylinkLog. DisableDebugCmdLine
 * does nothing itself, while Restore puts both lists back.
 */
namespace Alvovio.Diag.Products
{
    using System;
    using System.Collections.Generic;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag.Ui;
    using Alvovio.Diag.Framework.Win;
    using Alvovio.Diag;
    using System.IO;

    /// <summary>
    /// Sylink model representation of registry
    /// </summary>
    public class EpSyLinkModel : IEpDebugModel
    {
        internal const string SylinkKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\Sylink";
        /// <summary>
        /// Name of the database variable that receives the Sylink log path.
        /// </summary>
        public const string DumpSylinkLog = "DumpSylinkLog";

        #region Read

        public void Read()
        {
            RegValueUi.Read(RegValueList);
            RegValueUi.Read(_NotDisplayedList);
        }

        #endregion

        #region Constructor
        public List<RegValueUi> _NotDisplayedList = new List<RegValueUi>()
        {
            new RegValueUi(string.Empty, 
                EpSyLinkModel.SylinkKey,
                EpDebugModel.ValueName.Sylink__DumpSylink, RegValueKind.SZ, SystemView.Client)
        };

        /// <summary>
        /// Labels are the enum member names with a unit appended, e.g. the damper name followed by
        /// " (secs)". Only the level model is built with RegValueDefaults.
        /// </summary>
        public List<RegValueUi> RegValueList = new List<RegValueUi>
        {
            new EpSylinkLevelModel(),
            new RegValueTextBox(EpDebugModel.ValueName.Sylink__VolatileOpStateDamper + " (secs)",
                EpSyLinkModel.SylinkKey,
                EpDebugModel.ValueName.Sylink__VolatileOpStateDamper, RegValueKind.DWORD, SystemView.Client),
            new RegValueTextBox(EpDebugModel.ValueName.Sylink__VolatileOpStateMemFreeChange + "(%)",
                EpSyLinkModel.SylinkKey,
                EpDebugModel.ValueName.Sylink__VolatileOpStateMemFreeChange, RegValueKind.DWORD, SystemView.Client),
            new RegValueTextBox(EpDebugModel.ValueName.Sylink__VolatileOpStateDiskFreeChange + "(%)",
                EpSyLinkModel.SylinkKey,
                EpDebugModel.ValueName.Sylink__VolatileOpStateDiskFreeChange, RegValueKind.DWORD, SystemView.Client),
        };

        #endregion

        #region EnableDefaultDebug

        public void EnableDefaultDebug(bool readValues)
        {
            foreach (RegValueUi ui in RegValueList)
            {
                // Only entries that have a default are set and written; the dump path is handled
                // afterwards.
                if (ui.DefaultValue != null)
                {
                    ui.SetValue(ui.DefaultValue.DefaultOn, readValues);
                    ui.Write();
                }
            }

            WriteSylinkLogLocation();
        }
        #endregion

        public void DisableDebugCmdLine()
        {
            // Just restore the previous values in debug command 
            // to be done by the framework
        }

        #region Restore

        public void Restore()
        {
            RegValueUi.Restore(RegValueList);
            RegValueUi.Restore(_NotDisplayedList);
        }

        #endregion

        #region Write

        public void Write()
        {
            // Unlike Read and Restore, this covers only RegValueList; WriteSylinkLogLocation
            // decides whether the dump path is written.
            RegValueUi.Write(RegValueList);
            WriteSylinkLogLocation();
        }

        private void WriteSylinkLogLocation()
        {
            // Write the Sylink Dump 
            RegValueUi regSylinkDump = _NotDisplayedList.Find(p => p.ValueName.Equals(EpDebugModel.ValueName.Sylink__DumpSylink.ToString()));
            // PreviousData holds the path read earlier; the lookup expects DumpSylink to be in
            // _NotDisplayedList.
            string sylinkLogName = (string)regSylinkDump.PreviousData;

            // If no old value exists, that means we want to enable it
            if (regSylinkDump.PreviousData == null)
            {
                // When there was no earlier path, a new one is built as sylink-<timestamp>.log in
                // EPClient.LogDir and written to the registry. An existing path is kept and is not
                // rewritten.
                sylinkLogName = Path.Combine(EPClient.LogDir, "sylink-" + ScEnableSepDebug.Timestamp() + ".log");
                regSylinkDump.SetValue(sylinkLogName);
                regSylinkDump.Write();
            }
            // Update the value for DumpSylinkLog
            ObjectName objectName = new ObjectName();
            // The path is stored in the database in both cases, whether new or existing, and the
            // using block disposes the Db handle.
            using (Db epDb = App.Current.Sdb.OpenDb(objectName))
            {
                DbVar.Set(epDb, DumpSylinkLog, sylinkLogName, objectName);
            }
        }

        /// <summary>
        /// Both lists are rebuilt from each entry's own Clone.
        /// </summary>
        public EpSyLinkModel Clone()
        {
            return new EpSyLinkModel
            {
                RegValueList = RegValueList.ConvertAll(input => input.Clone()),
                _NotDisplayedList = _NotDisplayedList.ConvertAll(input => input.Clone())
            };
        }
        #endregion
    }
}
