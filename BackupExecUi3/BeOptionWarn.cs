/*
 * Models the tickable log-collection options. Each BeOption pairs a display text and an option
 * kind with a script's resource name and resource file, and raises a change notification when
 * ticked. DoesUserAccept is the hook the view calls before a tick may stand: the base always
 * agrees, and BeOptionWarn asks the user in a Yes/No message box worded from its warning kind and
 * minute count.
 */
using System;
using System.Windows;

namespace Alvovio.Diag.Products
{
    public class BeOption : Alvovio.Diag.Ui.UiPropertyChange
    {
        public enum OptionType
        {
            BEDiag,
            DebugLog,
            JobLog,
            IDR,
            CrashDump_Be,
            CrashDump_Win,            
            Dir_B2D,
            PDDE_logs,
            Dir_PDDE
        }

        private bool _IsChecked;
        /// <summary>
        /// Raises the change notification on every set, even when the value does not change.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public string ResourceFile
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public OptionType Type
        {
            get;
            set;
        }

        public string ResourceName
        {
            get;
            set;
        }

        /// <summary>
        /// Plain options accept without asking, so ticking them never prompts.
        /// </summary>
        public virtual bool DoesUserAccept()
        {
            return true;
        }

        public BeOption(OptionType type, string text, string resourcename, string resourcefile)
        {
            Type = type;
            Text = text;
            ResourceName = resourcename;
            ResourceFile = resourcefile;
        }
    }

    public class BeOptionWarn : BeOption
    {
        public enum WarnType
        {
            Time,
            Size,
            Both
        }

        /// <summary>
        /// Only the Time and Both messages use this; the Size message ignores it.
        /// </summary>
        int minsToWait { get; set; }
        WarnType WarningType { get; set; }

        public BeOptionWarn(OptionType type, 
                            string text, 
                            string resourcename, 
                            string resourcefile, 
                            WarnType warnType,
                            int mins)
            : base(type, text, resourcename, resourcefile)
        {
            WarningType = warnType;
            minsToWait = mins;
        }

        /// <summary>
        /// Picks the sentence from the warning kind, adds the question on a new line, and returns
        /// true only for Yes. For example, Both with 5 minutes shows "This item may add an
        /// additional 5 minutes to complete, and significantly increase the final report file
        /// size." followed by "Do you want to proceed?".
        /// </summary>
        public override bool DoesUserAccept()
        {
            string sMessage = "";
            switch (WarningType)
            {
                case WarnType.Time:
                    sMessage = String.Format(
                        "This item may add an additional {0} minutes to complete.", minsToWait);
                    break;
                case WarnType.Size:
                    sMessage = String.Format(
                        "This item may significantly increase the final report file size.");
                    break;
                case WarnType.Both:
                    sMessage = String.Format(
                        "This item may add an additional {0} minutes to complete, and significantly increase the final report file size.",
                        minsToWait);
                    break;
            }
            sMessage += "\nDo you want to proceed?";

            var res = System.Windows.Forms.MessageBox.Show(sMessage, "Data collection warning.",
                        System.Windows.Forms.MessageBoxButtons.YesNo);
            // Choosing No or closing the box both count as a refusal.
            if (res != System.Windows.Forms.DialogResult.Yes)
            {
                return false;
            }
            return true;
        }
    }
}
