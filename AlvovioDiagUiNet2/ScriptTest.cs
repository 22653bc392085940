/*
 * Runs a thread-pool load test from the moment it is constructed. A BackgroundWorker queues 30
 * work items, each sleeping about two seconds, then polls a shared counter until all of them have
 * finished. Progress strings reach NewMessage subscribers through ProgressChanged.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Alvovio.Diag.Ui.Net2
{
    public class ScriptTest
    {
        private BackgroundWorker bw = new BackgroundWorker();
        public event MessageEventHandler NewMessage;

        public delegate void MessageEventHandler(string message);
        public ScriptTest()
        {
            bw.DoWork += DoWork;
            bw.RunWorkerCompleted += RunWorkerCompleted;
            bw.ProgressChanged += ProgressChanged;
            bw.WorkerReportsProgress = true;

            // Work starts inside the constructor, so handlers attached afterwards can miss early
            // messages.
            bw.RunWorkerAsync();
        }

        private int _ScriptsRunning;

        private static readonly object padlock = new object();

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            _ScriptsRunning = 0;
            for (int j = 0; j < 30; j++)
            {
                // Each item gets this instance as its state and uses it to decrement the counter
                // when done.
                task t = new task();
                ThreadPool.QueueUserWorkItem(t.ThreadProc, this);
                worker.ReportProgress(1, "Thread Start: " + j);
                _ScriptsRunning++;
            }            

            // Example: after 30 starts the counter is 30. Each finished item subtracts one, and
            // the loop ends at 0, after roughly 20 × 100 ms per item.
            while (_ScriptsRunning > 0)
            {
                Thread.Sleep(100);
                worker.ReportProgress(1, "Threads running: " + _ScriptsRunning);
            }


        }

        public void DecrementThreadCount()
        {
            lock (padlock)
            {
                _ScriptsRunning--;                
            }
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {                    
            OnNewMessage(e.UserState as String);
        }

        private void OnNewMessage(string message)
        {
            if (NewMessage != null)
            {
                NewMessage(message);
            }
        }
    }


    public class task
    {
        /// <summary>
        /// Sleeps 20 × 100 ms, then expects stateInfo to be a ScriptTest.
        /// </summary>
        public void ThreadProc(Object stateInfo)
        {
            for (int j = 0; j < 20; j++)
            {
                Thread.Sleep(100);
            }
            (stateInfo as ScriptTest).DecrementThreadCount();
        }
    }
}
