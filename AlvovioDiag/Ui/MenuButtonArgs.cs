/*
 * Event arguments that carry one sub-command string, set by the constructor and changeable later.
 */
using System;

namespace Alvovio.Diag.Ui
{
    public class MenuButtonArgs : EventArgs
    {
        public string SubCommand { get; set; }

        public MenuButtonArgs(string subCommand)
        {
            SubCommand = subCommand;
        }
    }
}
