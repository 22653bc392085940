using System;
using System.ComponentModel;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Runs work on a background worker: its result becomes the completion's Result, and the
    /// completion (and progress) handlers run on the thread that started it.
    /// </summary>
    internal static class SdBackgroundWorker
    {
        internal static BackgroundWorker Do<T>(
            Func<BackgroundWorker, T> work,
            Action<RunWorkerCompletedEventArgs> completed,
            Action<ProgressChangedEventArgs> progress)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = progress != null;
            bw.DoWork += (sender, e) => { e.Result = work(bw); };
            if (progress != null)
            {
                bw.ProgressChanged += (sender, e) => progress(e);
            }
            bw.RunWorkerCompleted += (sender, e) =>
            {
                if (completed != null)
                {
                    completed(e);
                }
            };
            bw.RunWorkerAsync();
            return bw;
        }
    }
}
