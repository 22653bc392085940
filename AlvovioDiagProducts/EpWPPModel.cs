using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// For WPP this class bridges together the functionality on what connects the UI
    /// and the classes in plugins
    /// </summary>
    public class EpWPPModel
    {
        #region constructor

        /// <summary>
        /// These static fields keep their state across instances, so values survive when the UI
        /// moves back and forward.
        /// </summary>
        static bool _HasRunBefore = false;
        static bool _IsWppRunning = false;
        static bool _EnableWppRegistry;
        bool _IsWppReboot;

        public static int MaxLogSize { get; set; }
        public static int MaxFiles { get; set; }
        public static int MaxDurationMs { get; set; }
        /// <summary>
        /// Instance access to the static index. All models share one selection.
        /// </summary>
        public int WppSelectedIndex 
        {
            get
            {
                return EpWPPModel.SelectedIndex;
            }

            set
            {
                EpWPPModel.SelectedIndex = value;
            }
        }

        public static int SelectedIndex { get; set; }

        #endregion

        public static bool EnableWppRegistry
        {
            get { return _EnableWppRegistry; }
            set { _EnableWppRegistry = value; }
        }

        #region IsWppReboot

        public bool IsWppReboot
        {
            get
            {
                return _IsWppReboot;
            }

            set
            {
                _IsWppReboot = value;
            }
        }
        #endregion

        #region IsAnyDebugEnabled

        public bool IsAnyDebugEnabled
        {
            get
            {
                // Index 0 is off, 1 is immediate logging, and 2 is auto logging that needs a
                // reboot.
                return SelectedIndex != 0;
            }
        }

        #endregion

        #region IsAnyDebugEnabledWithReboot

        public bool IsAnyDebugEnabledWithReboot
        {
            get
            {
                return SelectedIndex == 2;
            }
        }

        #endregion

        #region DebugState

        /// <summary>
        /// Debug state for debug menu
        /// </summary>
        public SimpleDebug.StateType DebugState
        {
            get
            {
                if (IsAnyDebugEnabled)
                {
                    return SimpleDebug.StateType.PastOn;
                }
                return SimpleDebug.StateType.Off;
            }
        }
        #endregion

        #region constructor

        public EpWPPModel()
        {
            // We need to do this because to not override the values
            // if a user clicks on back and goes forward
            if (!_HasRunBefore)
            {
                MaxLogSize = 55;
                // This is 600000 milliseconds.
                MaxDurationMs = 10 * 60 * 1000; // 10 Minutes default
                MaxFiles = 10;
                SelectedIndex = 0;
                _HasRunBefore = true;
                IsWppReboot = false;
                EnableWppRegistry = false;
            }
        }

        #endregion
        
        public void EnableDebug()
        {
            // Each branch runs only if it has not already run, so pressing Next again does not
            // start it twice.
            if (SelectedIndex == 1 && !_IsWppRunning)
            {
                EnableImmediate();
            }
            else if (SelectedIndex == 2 && !EnableWppRegistry)
            {
                // Do WPPLogger here.We need EnableWppReg to do this only once. Otherwise when
                // we say Next in the UI, it will try to do this again

                new ScEnableSepAutoWpp { 
                    // Convert.ToUInt32 throws on a negative value.
                    DurationMS = Convert.ToUInt32(MaxDurationMs),
                    MaxFiles = Convert.ToUInt32(MaxFiles),
                    MaxFileSizeMB = Convert.ToUInt32(MaxLogSize)
                }.Enable();
                EnableWppRegistry = true;
            }
            else if (SelectedIndex != 1 && SelectedIndex != 2)
            {
                // For any other index, only the flags are cleared; no logger is stopped here.
                _IsWppRunning = false;
                EnableWppRegistry = false;
            }
        }

        // This is for UI undo feature
        public EpWPPModel Clone()
        {
            // Copies only the index and the reboot flag. Assigning the index writes the shared
            // static value.
            return new EpWPPModel
            {
                WppSelectedIndex = WppSelectedIndex,
                IsWppReboot = IsWppReboot
            };
        }

        // This is to enable WPP right away
        public static void EnableImmediateDebug()
        {
            // The instance is made before the index is set, because the first construction resets
            // SelectedIndex to 0.
            EpWPPModel wppModel = new EpWPPModel();
            SelectedIndex = 1;
            wppModel.EnableImmediate();
        }

        internal void EnableImmediate()
        {
            // Only the file size is used here; the file count and duration apply only to the auto
            // path.
            new EPWppLogger { MaxFileSize = EpWPPModel.MaxLogSize }.Enable();
            _IsWppRunning = true;
            EnableWppRegistry = false;
        }

        #region Read

        public static void ReadDebug()
        {
        }

        #endregion

        #region DisableDebug

        /// <summary>
        /// Static methods, so that menu can call this
        /// </summary>
        public static void DisableDebug()
        {
            // Both kinds of logging are turned off whichever one was active, and the selection
            // goes back to 0.
            DisableWppLogger();
            DisableWppRegistry();
        }

        private static void DisableWppLogger()
        {
            EPWppLogger wppLogger = new EPWppLogger();
            wppLogger.Disable();
            _IsWppRunning = false;
            SelectedIndex = 0;
        }

        private static void DisableWppRegistry()
        {
            new ScDisableSepAutoWpp().Disable();
            EnableWppRegistry = false;
            SelectedIndex = 0;
        }
        #endregion
        
    }
}
