/*
 * Switches on chosen endpoint-client debug logs by writing registry values in the 32-bit view, and
 * ScDisableSepDebug turns them back off. Each boolean property selects one log group, and by
 * default only VPDebug is set. Sylink and SymDelta logs are pointed at timestamped files in the
 * client log directory, so each enabling run names new files.
 */
using System;
using System.IO;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class ScEnableSepDebug : Collector
    {
        public bool VPDebug { get; set; }
        public bool Sylink { get; set; }
        public bool SMC { get; set; }
        public bool SymDelta { get; set; }
        public bool SNAC { get; set; }

        public ScEnableSepDebug()
        {
            VPDebug = true;
            Sylink = false;
            SMC = false;
            SymDelta = false;
            SNAC = false;
        }
                
        /// <summary>
        /// Always reports Success; the enable steps return nothing to check.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            if (VPDebug) EnableVPDebugLogs();
            if (Sylink) EnableSylinkLogs();
            if (SMC) EnableSMCLogs();
            if (SymDelta) EnableSymDeltaLogs();
            if (SNAC) EnableSNACLogs();
            
            return SdCmdTbl.Status.Success;
        }

        /// <summary>
        /// Writes "L X ALL" to the Debug value; ScDisableSepDebug overwrites the same value.
        /// </summary>
        void EnableVPDebugLogs()
        {
            WritableRegKey.SetValue (@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\AV\ProductControl",
                new RegString ("Debug", "L X ALL"), SystemView.Registry32);
        }

        void EnableSylinkLogs()
        {
            string _filename = Path.Combine (EPClient.LogDir, "sylink-" + Timestamp() +".log");
            // Sylink dumping also turns on SMC debug logging, so enabling Sylink alone still sets
            // smc_debuglog_on.
            EnableSMCLogs();
            WritableRegKey.SetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\Sylink",
                new RegString("DumpSylink", _filename), SystemView.Registry32);
            WritableRegKey.SetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\Sylink",
                new RegDword("DumpSylinkLevel", 4), SystemView.Registry32);
        }

        void EnableSMCLogs()
        {
            WritableRegKey.SetValue (@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC",
                new RegDword ("smc_debuglog_on", 1), SystemView.Registry32);
        }
        
        void EnableSymDeltaLogs()
        {
            // The path gets a fresh timestamp, so two runs a second or more apart write to
            // different files.
            string _filename = Path.Combine (EPClient.LogDir, "symdelta-" + Timestamp() +".log");
            WritableRegKey.SetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC",
                new RegString("SymDeltaLogPath", _filename), SystemView.Registry32);
            WritableRegKey.SetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC",
                new RegDword("SymDeltaDebugLevel", 2), SystemView.Registry32);
        }
        
        /// <summary>
        /// SNAC debugging is switched on at both the NAC key and its SNAC subkey.
        /// </summary>
        void EnableSNACLogs()
        {
            WritableRegKey.SetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\NAC",
                new RegDword("EnableDebug", 1), SystemView.Registry32);
            WritableRegKey.SetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\NAC\SNAC",
                new RegDword("EnableDebug", 1), SystemView.Registry32);
        }

        /// <summary>
        /// Gives a 15-character stamp: eight date digits, an underscore, then six digits of local
        /// 24-hour time.
        /// </summary>
        internal static string Timestamp()
        {
            // format without spaces or special chars -- for constructing a filename
            return DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }
    }
    
    /// <summary>
    /// Undoes every setting the enable collector can make, whatever options it ran with. Flag
    /// values are written back to 0, the Debug string is overwritten, and the file path and level
    /// values are deleted. The Try results are ignored and Run always reports Success.
    /// </summary>
    public class ScDisableSepDebug : Collector
    {
        public override SdCmdTbl.Status Run()
        {
            WritableRegKey.TrySetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\AV\ProductControl",
                new RegString("Debug", ""), SystemView.Registry32);

            WritableRegKey.TryDeleteValue (@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\Sylink",
                "DumpSylink", SystemView.Registry32);
            WritableRegKey.TryDeleteValue (@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\Sylink",
                "DumpSylinkLevel", SystemView.Registry32);

            WritableRegKey.TrySetValue (@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC",
                new RegDword ("smc_debuglog_on", 0), SystemView.Registry32);
            WritableRegKey.TryDeleteValue (@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC",
                "SymDeltaLogPath", SystemView.Registry32);
            WritableRegKey.TryDeleteValue (@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC",
                "SymDeltaDebugLevel", SystemView.Registry32);

            WritableRegKey.TrySetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\NAC",
                new RegDword("EnableDebug", 0), SystemView.Registry32);
            WritableRegKey.TrySetValue(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\NAC\SNAC",
                new RegDword("EnableDebug", 0), SystemView.Registry32);
            return SdCmdTbl.Status.Success;
            
        }
    }
}
