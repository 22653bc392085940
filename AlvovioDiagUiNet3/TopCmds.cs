using System.Windows;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    // TopCmds
    //
    // Timing statistics of the longest-running commands, sent as a silent ping.
    class TopCmds : Ping
    {
        /// <summary>
        /// Write-only. Each assignment appends a new parameter instead of replacing one, so ten
        /// assignments send ten entries.
        /// </summary>
        internal long TotalSecs { set { ParameterList.Add(new Parameter("Total_Secs", value.ToString())); } }
        internal string SecsCmdName { set { ParameterList.Add(new Parameter("Secs_CmdName", value.ToString())); } }

        // TopCmds
        internal TopCmds()
            : base()
        {
            ReplaceFirstOccurrence = false;
            Module = "TopCmds";
        }

        // Send
        // 
        // Called when the app closes to send the stats.
        internal void Send()
        {
            // Sends nothing visible to the user.
            SendSilentPing();
        }
    }
}
