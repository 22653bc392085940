namespace Alvovio.Diag.Framework {
    /// <summary>
    /// How low the free disk space is that ScriptEngine.DiskError reports.
    /// </summary>
    public enum DiskSpace {
        LessThan200,
        LessThan100,
    }
}
