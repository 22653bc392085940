using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Alvovio.Diag.Framework.NativeApi
{
    /// <summary>
    /// Runs the commands of native API clients (such as DBAccessCommand) one at a time on a
    /// thread of its own, so that a native call that hangs does not hang the caller, and keeps
    /// the state the commands share between calls (an open connection, ...).
    /// </summary>
    public class NativeApiServer
    {
        /// <summary>
        /// A piece of work of a command.
        /// </summary>
        public delegate void Work();

        private readonly Queue<Work> _queue = new Queue<Work>();
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        /// <summary>
        /// Starts the server thread and waits until it runs.
        /// </summary>
        /// <param name="startupTimeout">How long to wait for the thread, in milliseconds.</param>
        /// <exception cref="TimeoutException">The thread did not start in time.</exception>
        public NativeApiServer(int startupTimeout)
        {
            // The event is not closed here, since a thread that starts late still sets it.
            ManualResetEvent started = new ManualResetEvent(false);
            Thread thread = new Thread(() => Serve(started));
            thread.Name = "NativeApiServer";
            // The thread must not keep the program alive once the program is done.
            thread.IsBackground = true;
            thread.Start();

            if (!started.WaitOne(startupTimeout))
            {
                throw new TimeoutException("The native API server did not start within " + startupTimeout + " ms.");
            }
        }

        /// <summary>
        /// Gets the state the commands keep on this server between calls, by name.
        /// </summary>
        public IDictionary<string, object> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Runs a piece of work on the server thread and waits for it; an exception of the work
        /// is thrown here.
        /// </summary>
        /// <returns>
        /// False if the work did not end within <paramref name="timeout"/> milliseconds; it then
        /// still ends on the server thread, and later work waits for it.
        /// </returns>
        public bool Run(Work work, int timeout)
        {
            ExceptionDispatchInfo error = null;
            ManualResetEvent done = new ManualResetEvent(false);

            Work job = delegate
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    done.Set();
                }
            };

            lock (_queue)
            {
                _queue.Enqueue(job);
                Monitor.Pulse(_queue);
            }

            if (!done.WaitOne(timeout))
            {
                // The event is left to the job, which still sets it.
                return false;
            }

            done.Close();
            if (error != null)
            {
                error.Throw();
            }
            return true;
        }

        private void Serve(ManualResetEvent started)
        {
            started.Set();

            while (true)
            {
                Work job;
                lock (_queue)
                {
                    while (_queue.Count == 0)
                    {
                        Monitor.Wait(_queue);
                    }
                    job = _queue.Dequeue();
                }
                job();
            }
        }
    }
}
