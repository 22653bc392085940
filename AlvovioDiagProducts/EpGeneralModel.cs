namespace Alvovio.Diag.Products
{
    using System;
    using System.Collections.Generic;
    using Alvovio.Diag.Framework.Win;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag.Ui;
    using Alvovio.Diag;

    /// <summary>
    /// General object for UI.
    /// 
    /// </summary>
    public class EpGeneralModel : IEpDebugModel
    {
        // Registry key
        internal const string DebugLoggingKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\DebugLogging";

        /// <summary>
        /// Guards AddAdvancedUi so the advanced values are appended to RegValuesList at most once.
        /// </summary>
        private bool _IsAdvancedAdded;

        /// <summary>
        /// The only entry with a default: turning general logging on writes 1 to Enabled, and
        /// turning it off leaves no value to restore.
        /// </summary>
        private List<RegValueUi> _DefaultList = new List<RegValueUi>
        {
            new RegValueUi(string.Empty,
            DebugLoggingKey, 
            EpDebugModel.ValueName.DebugLogging__Enabled, RegValueKind.DWORD, SystemView.All,
            new RegValueDefaults(1, null))
        };

        /// <summary>
        /// Advanced values have no defaults, so EnableDefaultDebug skips them and
        /// DisableDebugCmdLine clears their previous data.
        /// </summary>
        private List<RegValueUi> _DisplayedList = new List<RegValueUi>
        {
            new RegValueUi("DurationMS", DebugLoggingKey, EpDebugModel.ValueName.DebugLogging__DurationMS, RegValueKind.DWORD, SystemView.All),
            new RegValueUi("MaxFilesizeMB", DebugLoggingKey, EpDebugModel.ValueName.DebugLogging__MaxFilesizeMB, RegValueKind.DWORD, SystemView.All),
            new RegValueUi("MaxFiles", DebugLoggingKey, EpDebugModel.ValueName.DebugLogging__MaxFiles, RegValueKind.DWORD, SystemView.All)
        };

        public List<RegValueUi> RegValuesList { get; set; }

        #region constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public EpGeneralModel()
        {
            // RegValuesList is the same object as _DefaultList, so AddAdvancedUi grows the default
            // list itself.
            RegValuesList = _DefaultList;
        }

        #endregion

        /// <summary>
        /// Enables client debug.
        /// 
        /// </summary>
        /// <param name="readValues">Whether to read or write values</param>
        public void EnableDefaultDebug(bool readValues)
        {
            // Only entries with a default take a new value, but EnableDebug below writes every
            // entry in the list.
            foreach (RegValueUi ui in RegValuesList)
            {
                if (ui.DefaultValue != null)
                {
                    ui.SetValue(ui.DefaultValue.DefaultOn, readValues);
                }
            }

            // Write
            EnableDebug();
        }

        /// <summary>
        /// Common code for writing registry debug.
        /// This is done at UI button click.Just UI
        /// </summary>
        public void EnableDebug()
        {
            foreach (RegValueUi ui in RegValuesList)
            {
                ui.Write();
            }
        }

        /// <summary>
        /// Sets only the Enabled value, then writes every entry, including any advanced values the
        /// user edited.
        /// </summary>
        public void EnableAdvancedDebug(bool isDebugLogEnabled)
        {
            // Find the DebugLoggingEnabled 
            RegValueUi regEnabled = RegValuesList.Find(p => p.ValueName.Equals(EpDebugModel.ValueName.DebugLogging__Enabled.ToString()));
            if (regEnabled != null)
            {
                int enabled = isDebugLogEnabled ? 1 : 0;
                regEnabled.SetValue(enabled);
            }

            // Write the new enabled value
            EnableDebug();
        }

        /// <summary>
        /// When user clicks on Advanced, we need to display these values.
        /// Need to do this because we want the defaults in the registryreadlist first.
        /// </summary>
        public void AddAdvancedUi()
        {
            // A second call would append the advanced values again and write each of them twice.
            if (!_IsAdvancedAdded)
            {
                RegValuesList.AddRange(_DisplayedList.ToArray());
                _IsAdvancedAdded = true;
                // The new entries are read right after being added, so they show the current
                // registry values.
                Read();
            }
        }

        /// <summary>
        /// For removing debug requested by a command line
        /// </summary>
        public void DisableDebugCmdLine()
        {
            foreach (RegValueUi ui in RegValuesList)
            {
                // For this object generic thing...we dont read on restore. We only restore
                // the previous values if it exists
                if (ui.DefaultValue != null)
                {
                    // The previous value becomes the off default, so Restore writes it instead of
                    // what was read before.
                    ui.PreviousData = ui.DefaultValue.DefaultOff;
                }
                else
                {
                    // With no previous data, Restore has nothing to bring back for this entry.
                    ui.PreviousData = null;
                }
                ui.Restore();
            }
        }

        #region Read

        public void Read()
        {
            foreach (RegValueUi ui in RegValuesList)
            {
                ui.Read();
            }
        }

        #endregion

        #region Write

        public void Write()
        {
            foreach (RegValueUi ui in RegValuesList)
            {
                // Entries with an empty Display are skipped, which includes the Enabled entry with
                // its empty label.
                if (!string.IsNullOrEmpty(ui.Display))
                {
                    ui.Write();
                }
            }
        }

        #endregion

        #region Restore

        public void Restore()
        {
            foreach (RegValueUi ui in RegValuesList)
            {
                ui.Restore();
            }
        }

        #endregion

        public EpGeneralModel Clone()
        {
            // Each RegValueUi is copied, so edits on the clone's entries leave this model as it was.
            return new EpGeneralModel
            {
                RegValuesList = RegValuesList.ConvertAll(input => input.Clone()),
                _IsAdvancedAdded = _IsAdvancedAdded
            };
        }
    }
}
