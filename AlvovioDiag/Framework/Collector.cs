namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Base for data collectors. Script.Run executes all collectors first, before the formatters
    /// and reporters.
    /// </summary>
    public abstract class Collector : ScriptCmd
    {
        public Collector()
        {
        }

        // Newer constructor for use with background worker thread.
        public Collector(System.ComponentModel.BackgroundWorker workerThread)
            : base(workerThread)
        {
        }
    }
}
