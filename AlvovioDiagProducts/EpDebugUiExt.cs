/*
 * Lets the diagnostics UI switch endpoint-client debugging on and off through an EpDebugModel, and
 * keeps a local flag recording whether this object last enabled or disabled it. EnableDebug may
 * replace the model. The Disable methods fall back to a throwaway model when none is set, so they
 * can run even if enabling never happened.
 */
using Alvovio.Diag.Ui;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    public class EpDebugUiExt : DebugUiExt
    {
        public EpDebugModel EpDebugModel { get; set; }
        
        /// <summary>
        /// Set only by EnableDebug and the two Disable methods; nothing here reads the real debug
        /// state from the system, so it starts false even if debugging is already on.
        /// </summary>
        private bool _IsEnabledDebug = false;
        
        public override bool IsAnyDebugEnabled
        {
            get
            {
                return _IsEnabledDebug;
            }
        }

        public override bool IsAnyDebugEnabledWithReboot
        {
            get
            {
                if (EpDebugModel != null)
                {
                    return EpDebugModel.EpWPPModel.IsAnyDebugEnabledWithReboot;
                }
                else
                {
                    return false;
                }
            }
        }

        public override void DisableDebugOnly()
        {
            DebugLog.Current.WriteAlways(DebugLog.EntryType.Blank, "");

            if (EpDebugModel != null)
            {
                DebugLog.Current.WriteAlways(DebugLog.EntryType.Trace, @"run: EpDebugModel.DisableDebugCmdLine()");
                EpDebugModel.DisableDebugCmdLine();
            }
            else
            {
                DebugLog.Current.WriteAlways(DebugLog.EntryType.Trace, @"run: new EpDebugModel().DisableDebugCmdLine()");
                new EpDebugModel().DisableDebugCmdLine();
            }
            _IsEnabledDebug = false;
        }

        public override void DisableDebug()
        {
            if (EpDebugModel != null)
            {
                EpDebugModel.DisableDebug(DebugState);
            }
            else
            {
                new EpDebugModel().DisableDebug(SimpleDebug.StateType.Flash32);
            }
            _IsEnabledDebug = false;
        }
        
        public override void EnableDebug()
        {
            // Only a Flash64 state with an existing model keeps that model; every other case,
            // including Flash64 with no model, creates a new model and uses Flash32.
            if (DebugState == SimpleDebug.StateType.Flash64 && EpDebugModel != null)
            {
                EpDebugModel.EnableDebug(SimpleDebug.StateType.Flash64, true);
            }
            else
            {
                EpDebugModel = new EpDebugModel();
                EpDebugModel.EnableDebug(SimpleDebug.StateType.Flash32, true);
            }
            _IsEnabledDebug = true;
        }

        public override bool DisplayAdvanced()
        {
            return true;
        }
    }
}
