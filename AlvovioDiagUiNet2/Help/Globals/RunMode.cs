namespace Alvovio.Help.Globals
{
    /// <summary>
    /// What a start of the program does, taken from its command line by StartupSymHelp.
    /// </summary>
    public enum RunMode
    {
        /// <summary>The window, on a new session database.</summary>
        Default,
        /// <summary>-s: no window; the scans run and the session is saved.</summary>
        Silent,
        /// <summary>-extractfiles report: the collected files of a saved report go to -dest.</summary>
        ExtractFiles,
        /// <summary>-extractevtlogs report: the event logs of a saved report go to -dest.</summary>
        ExtractEvtLogs,
        /// <summary>-disable or -enable: the products' debug logging is switched, no window.</summary>
        DebugCommand,
        /// <summary>-relaunch sdb: the window goes on with the session database of a run that rebooted.</summary>
        ReopenSdb,
        /// <summary>-open report: the window shows a saved report, read-only.</summary>
        ReopenSdbReadOnly,
        /// <summary>-wizprod, -wizqa or -wizno: the product wizard on a new session, instead of the window.</summary>
        Wizard,
    }
}
