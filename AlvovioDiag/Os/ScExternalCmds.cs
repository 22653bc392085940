/*
 * Runs each external command in the list against this collector, logging any exception as an error
 * and going on with the next one. The result is the status of the last command that finished
 * without throwing. If that status is still NotApplicable, or there were no commands, NotPresent
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{    
    [ContentProperty("Commands")]
    public class ScExternalCmds : Collector
    {
        public List<ScExternalCmd> Commands { get; private set; }
        protected override bool AddNameToSource { get { return true; } }

        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotApplicable;
        public ScExternalCmds()
        {
            Commands = new System.Collections.Generic.List<ScExternalCmd>();
        }

        public override SdCmdTbl.Status Run()
        {
            ScExternalCmd t = new ScExternalCmd();
            foreach (ScExternalCmd cmd in this.Commands)
            {
                try
                {
                    cmd.Collect(this);
                    // The status is overwritten on each pass, even with NotApplicable, so a later
                    // command's status can replace an earlier failure.
                    _CmdStatus = cmd._CmdStatus;
                }
                catch (Exception ex)
                {
                    CmdLogEntry msg = new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught: " + ex.ToString());
					Log(msg);
                }
            }
            if(this._CmdStatus == SdCmdTbl.Status.NotApplicable)
            {
                this._CmdStatus = SdCmdTbl.Status.NotPresent;
            }
            return _CmdStatus;
        }
    }
}
