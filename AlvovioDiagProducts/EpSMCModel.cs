/*
 * Groups the SMC debug registry values into two lists. UserUiList holds the values the user edits,
 * and _NotDisplayedList holds the delta log path, the smc_debuglog_on switch and the shared
 * DebugLogging Enabled value. IsDebug gets and sets the switch through its Display string. Write
 * copies that string into DebugLogging Enabled before writing both lists, which keeps the two
 * values equal. EnableDefaultDebug sets and writes each entry's DefaultOn value, while
 * DisableDebugCmdLine sets only the two switches to zero.
 */
namespace Alvovio.Diag.Products
{
    using System;
    using System.Collections.Generic;
    using Alvovio.Diag.Ui;
    using Alvovio.Diag.Framework.Win;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag;

    /// <summary>
    /// This is the model presenting the registry values for UI
    /// it also handle the serialization
    /// </summary>
    public class EpSMCModel : IEpDebugModel
    {
        // Registry key
        private const string _SmcLogKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\Log";

        #region IsDebug

        public bool IsDebug
        {
            get
            {
                // Only a Display of exactly "1" counts as on; "0", an empty string or any other
                // text reads as off.
                if (RegValueUi.Find(_NotDisplayedList, EpDebugModel.ValueName.SMC__smc_debuglog_on).Display.Equals("1"))
                {
                    return true;
                }
                return false;
            }

            set
            {
                // The flag is kept as the string "1" or "0", which matches what the getter tests.
                string debugOn = value == true ? "1" : "0";
                RegValueUi.Find(_NotDisplayedList, EpDebugModel.ValueName.SMC__smc_debuglog_on).Display = debugOn;
            }
        }

        #endregion

        /// <summary>
        /// Of these three entries, only the debug switch and Enabled are built with
        /// RegValueDefaults, and both use 1 as their on value.
        /// </summary>
        private List<RegValueUi> _NotDisplayedList = new List<RegValueUi>
        {
            new RegValueUi("Delta log path",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC", EpDebugModel.ValueName.SMC__SymDeltaLogPath,
                RegValueKind.SZ, SystemView.Client),
            new RegValueUi("Debug",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC", EpDebugModel.ValueName.SMC__smc_debuglog_on,
                RegValueKind.DWORD, SystemView.Client,
                new RegValueDefaults(1, 0)),
            new RegValueUi("Enabled",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\DebugLogging", EpDebugModel.ValueName.DebugLogging__Enabled,
                RegValueKind.DWORD, SystemView.All,
                new RegValueDefaults(1, null))
        };

        /// <summary>
        /// Debug level, the client level model and the log file size (512 by default) are built
        /// with defaults; Delta debug level is built without one.
        /// </summary>
        public List<RegValueUi> UserUiList = new List<RegValueUi>
        {
            new RegValueTextBox("Debug level", @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC", EpDebugModel.ValueName.SMC__smc_debug_level,
                RegValueKind.DWORD, SystemView.Client,
                new RegValueDefaults(0, null)),
            new EpSMCClientLevelModel(),
            new RegValueTextBox("Log file size (KB)", _SmcLogKey, EpDebugModel.ValueName.Log__debug_log_filesize,
                RegValueKind.DWORD, SystemView.Client,
                new RegValueDefaults(512, null)),
            new RegValueTextBox("Delta debug level", @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC", EpDebugModel.ValueName.SMC__SymDeltaDebugLevel,
                RegValueKind.DWORD, SystemView.Client)
        };

        #region Read

        public void Read()
        {
            RegValueUi.Read(UserUiList);
            RegValueUi.Read(_NotDisplayedList);
        }

        #endregion

        #region Write

        public void Write()
        {
            // Make DebugEnabled updated before writting enable
            RegValueUi regDebugOn = RegValueUi.Find(_NotDisplayedList, EpDebugModel.ValueName.SMC__smc_debuglog_on);
            // Example: after IsDebug is set true, both smc_debuglog_on and Enabled hold "1" when
            // they are written.
            RegValueUi.Find(_NotDisplayedList, EpDebugModel.ValueName.DebugLogging__Enabled).Display = regDebugOn.Display;
            // Write
            Write(UserUiList);
            // The hidden list is written last, after the user values.
            Write(_NotDisplayedList);
        }
        #endregion

        #region Write
        /// <summary>
        /// Writes each entry of the given list in order; the public Write uses it for both lists.
        /// </summary>
        private void Write(List<RegValueUi> list)
        {
            foreach (RegValueUi ui in list)
            {
                ui.Write();
            }
        }
        #endregion

        public void DisableDebugCmdLine()
        {
            DisableDebugCmdLine(EpDebugModel.ValueName.SMC__smc_debuglog_on);
            DisableDebugCmdLine(EpDebugModel.ValueName.DebugLogging__Enabled);
        }

        /// <summary>
        /// Takes the enum member itself. If no entry in _NotDisplayedList matches it, nothing is
        /// set or written.
        /// </summary>
        private void DisableDebugCmdLine(System.Enum enumName)
        {
            // Try to find the value and write zero
            RegValueUi smcDebugOn = RegValueUi.Find(_NotDisplayedList, enumName);
            if (smcDebugOn != null)
            {
                // Zero is set and written at once; it does not go through Restore.
                smcDebugOn.SetValue(0);
                smcDebugOn.Write();
            }
        }

        #region Restore

        public void Restore()
        {
            RegValueUi.Restore(UserUiList);
            RegValueUi.Restore(_NotDisplayedList);
        }
        #endregion

        #region EnableDebug

        /// <summary>
        /// Writes the user values and enables the default debug values
        /// </summary>
        public void EnableDebug()
        {
            // Unlike EnableDefaultDebug(bool), this writes the user values as they stand and
            // applies defaults to the hidden list only, always with readValues true.
            RegValueUi.Write(UserUiList);
            EnableDefaultDebug(_NotDisplayedList, true);
        }
        #endregion

        public void EnableDefaultDebug(bool readValues)
        {
            // Here the hidden list is handled before the user list.
            EnableDefaultDebug(_NotDisplayedList, readValues);
            EnableDefaultDebug(UserUiList, readValues);
        }

        /// <summary>
        /// Entries without a DefaultValue are neither set nor written.
        /// </summary>
        private void EnableDefaultDebug(List<RegValueUi> list, bool readValues)
        {
            foreach (RegValueUi ui in list)
            {
                if (ui.DefaultValue != null)
                {
                    ui.SetValue(ui.DefaultValue.DefaultOn, readValues);
                    ui.Write();
                }
            }
        }

        /// <summary>
        /// Both lists are rebuilt from each entry's own Clone.
        /// </summary>
        public EpSMCModel Clone()
        {
            return new EpSMCModel
            {
                UserUiList = UserUiList.ConvertAll(input => input.Clone()),
                _NotDisplayedList = _NotDisplayedList.ConvertAll(input => input.Clone())
            };
        }
    }
}
