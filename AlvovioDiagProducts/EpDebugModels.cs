/*
 * Groups registry-backed debug models under one EpDebugModel, which passes each enable, disable,
 * restore and read call on to six sub-models. It also holds a fixed list of DebugLogging registry
 * values. A caller turns debugging on through EnableDebug and undoes it through DisableDebug. Read
 * refreshes five sub-models and returns the same instance. Clone builds a new model from each
 * sub-model's own Clone.
 */
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Ui;
using static Alvovio.Diag.Ui.SimpleDebug;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Holds four DWORD values under the DebugLogging subkey of EpKey, each with SystemView.System.
    /// Only the Enabled entry gives a non-null second default.
    /// </summary>
    public class EpWppRebootModel
    {
        public List<RegValueUi> RegList = new List<RegValueUi>() {
            new RegValueUi(string.Empty, EpDebugModel.EpKey + "DebugLogging", EpDebugModel.ValueName.DebugLogging__Enabled, RegValueKind.Dword, SystemView.System, new RegValueDefaults(1, 0)),
            new RegValueUi(string.Empty, EpDebugModel.EpKey + "DebugLogging", EpDebugModel.ValueName.DebugLogging__DurationMS, RegValueKind.Dword, SystemView.System, new RegValueDefaults(600000, null)),
            new RegValueUi(string.Empty, EpDebugModel.EpKey + "DebugLogging", EpDebugModel.ValueName.DebugLogging__MaxFilesizeMB, RegValueKind.Dword, SystemView.System, new RegValueDefaults(55, null)),
            new RegValueUi(string.Empty, EpDebugModel.EpKey + "DebugLogging", EpDebugModel.ValueName.DebugLogging__MaxFiles, RegValueKind.Dword, SystemView.System, new RegValueDefaults(10, null))
        };
    }

    public class EpDebugModel
    {
        /// <summary>
        /// Members serve as registry value names in RegList, and each joins a section and a value
        /// with a double underscore.
        /// </summary>
        public enum ValueName
        {
            ProductControl__Debug,
            SMC__smc_debuglog_on,
            SMC__smc_debug_level,
            SMC__smc_debug_log_level,
            SMC__SymDeltaLogPath,
            SMC__SymDeltaDebugLevel,
            Log__debug_log_filesize,
            NAC__Enabled,
            Sylink__DumpSylink,
            Sylink__DumpSylinkLevel,
            Sylink__VolatileOpStateDamper,
            Sylink__VolatileOpStateMemFreeChange,
            Sylink__VolatileOpStateDiskFreeChange,
            DebugLogging__Enabled,
            DebugLogging__DurationMS,
            DebugLogging__MaxFilesizeMB,
            DebugLogging__MaxFiles
        }

        /// <summary>
        /// EpKey ends in a backslash, so EpKey + "DebugLogging" forms a subkey path; SmcKey has no
        /// trailing backslash and names the SMC key itself.
        /// </summary>
        internal const string EpKey    = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\";
        internal const string SmcKey   = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC";

        public EpGeneralModel           EpGeneralModel         {get; set;}
        public EpSnacModel              EpSnacModel            {get; set;}
        public EpSyLinkModel            EpSyLinkModel          {get; set;}
        public EpSMCModel               EpSMCModel             {get; set;}
        public EpProductControlModel    EpProductControlModel  {get; set;}
        public EpWPPModel               EpWPPModel             {get; set;}
        
        public StateType DebugState { get; set; }

        /// <summary>
        /// DebugState starts as None, and EpSnacModel is the only sub-model built through a call to
        /// Init, whose result is what gets stored.
        /// </summary>
        public EpDebugModel()
        {
            DebugState = StateType.None;
            EpGeneralModel = new EpGeneralModel();
            EpProductControlModel = new EpProductControlModel();
            EpSnacModel = new EpSnacModel().Init();
            EpSMCModel = new EpSMCModel();
            EpSyLinkModel = new EpSyLinkModel();
            EpWPPModel = new EpWPPModel();
        }

        /// <summary>
        /// The object initializer runs after the constructor, so the clones replace the sub-models
        /// it builds; DebugState is not assigned and stays None in the copy.
        /// </summary>
        public EpDebugModel Clone()
        {
            return new EpDebugModel
            {
                EpGeneralModel = EpGeneralModel.Clone(),
                EpProductControlModel = EpProductControlModel.Clone(),
                EpSnacModel = EpSnacModel.Clone(),
                EpSMCModel = EpSMCModel.Clone(),
                EpSyLinkModel = EpSyLinkModel.Clone(),
                EpWPPModel = EpWPPModel.Clone()
            };
        }
        
        public void DisableDebugCmdLine()
        {
            EpGeneralModel.DisableDebugCmdLine();
            EpProductControlModel.DisableDebugCmdLine();
            EpSnacModel.DisableDebugCmdLine();
            EpSMCModel.DisableDebugCmdLine();
            EpSyLinkModel.DisableDebugCmdLine();
            EpWPPModel.DisableDebug();
        }
        
        /// <summary>
        /// The level is stored first. Only StateType.Default takes the default path; any other
        /// value, None included, runs the advanced path, which ignores readValues.
        /// </summary>
        public void EnableDebug(StateType debugState, bool readValues)
        {
            DebugState = debugState;
            
            if (debugState == StateType.Default)
            {
                EnableDefaultDebug(readValues);
                return;
            }

            EnableAdvancedDebug();
        }

        private void EnableDefaultDebug(bool readValues)
        {
            EpGeneralModel      .EnableDefaultDebug(readValues);
            EpProductControlModel.EnableDefaultDebug(readValues);
            EpSnacModel         .EnableDefaultDebug(readValues);
            EpSMCModel          .EnableDefaultDebug(readValues);
            EpSyLinkModel       .EnableDefaultDebug(readValues);
            // EpWPPModel takes no readValues flag, and default mode uses EnableImmediateDebug
            // rather than EnableDebug.
            EpWPPModel.EnableImmediateDebug();
        }

        private void EnableAdvancedDebug()
        {
            // Four sub-models are written as they stand, while EpGeneralModel is not written but
            // enabled afterwards.
            EpProductControlModel.Write();
            EpSnacModel.Write();
            EpSMCModel.Write();
            EpSyLinkModel.Write();
            
            // Enable general debug if resource is on
            
            var debugGeneralState = false;
            // Starting from false, the OR leaves debugGeneralState equal to IsDebugEnabled, read
            // after the writes above, so general debug follows the product control model alone.
            debugGeneralState |= EpProductControlModel.IsDebugEnabled;
            EpGeneralModel.EnableAdvancedDebug(debugGeneralState);
            EpWPPModel.EnableDebug();
        }

        /// <summary>
        /// Both paths end in DisableDefaultDebug, so any StateType restores the same five
        /// sub-models and disables EpWPPModel.
        /// </summary>
        public void DisableDebug(StateType debugState)
        {
            if (debugState == StateType.Default)
            {
                DisableDefaultDebug();
                return;
            }

            DisableAdvancedDebug();
        }

        private void DisableDefaultDebug()
        {
            EpGeneralModel       .Restore();
            EpProductControlModel.Restore();
            // EpSnacModel restores through RestoreBoth, where the other sub-models use Restore.
            EpSnacModel          .RestoreBoth();
            EpSMCModel           .Restore();
            EpSyLinkModel        .Restore();
            EpWPPModel.DisableDebug();
        }
        
        private void DisableAdvancedDebug()
        {
            DisableDefaultDebug();
            EpWPPModel.DisableDebug();
        }

        /// <summary>
        /// EpWPPModel is not read here, and returning this lets a caller chain the call, as in new
        /// EpDebugModel().Read().
        /// </summary>
        public EpDebugModel Read()
        {
            EpGeneralModel      .Read();
            EpProductControlModel.Read();
            EpSnacModel         .Read();
            EpSMCModel          .Read();
            EpSyLinkModel       .Read();

            return this;
        }
    }
}
