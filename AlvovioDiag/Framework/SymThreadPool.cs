using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System;

namespace Alvovio.Diag.Framework
{
	/// <summary>
	/// Runs queued work on at most the given number of threads; a thread is only started when a job
	/// is begun and fewer threads are running.
	/// </summary>
	public class SymThreadPool
	{
		public delegate void WorkFunction(SymThreadPool pool);

		private int _max_threads;
		private Queue<WorkFunction> _queue = new Queue<WorkFunction>();
		private List<Thread> _threads = new List<Thread>();

		public SymThreadPool(int n_threads)
		{
			_max_threads = n_threads;
		}

		public bool Begin(WorkFunction fn)
		{
			if (IsCanceled == true) // Canceled
			{
				return false;
			}

			Thread thread = null;

			lock (_queue)
			{
				if (_threads.Count < _max_threads)
				{
					thread = new Thread(new ParameterizedThreadStart(_ThreadFn));
					_threads.Add(thread);

					// The thread is started inside the lock so it cannot finish and remove itself
					// before it has been added to the list.
					thread.Start(fn);
				}
				else
				{
					// When every thread is busy the job waits here and is later picked up by
					// whichever running thread finishes first.
					_queue.Enqueue(fn);
				}
			}

			return true;
		}

		public bool Wait(int dword_ms = System.Threading.Timeout.Infinite)
		{
			Thread t;
			Stopwatch elsp = new Stopwatch();

			elsp.Start();

			// Threads are re-read each pass because finished threads remove themselves and running
			// ones may add no new threads but drain the queue.
			while ((t = _GetFirstThread()) != null)
			{
				if (dword_ms < 0)
				{
					t.Join();
				}
				else
				{
					int time_left;

					// The time limit covers the whole wait, not each join; e.g. 1000 ms with 700
					// ms spent leaves 300 ms for the next thread.
					time_left = dword_ms - (int)elsp.ElapsedMilliseconds;
					if (time_left <= 0 || t.Join(time_left) == false)
					{
						// Timeout
						return false;
					}
				}
			}

			elsp.Stop();
			return true;
		}

		public bool IsCanceled { get; private set; }

		public void Cancel()
		{
			lock (_queue)
			{
				// Setting the flag under the same lock as Begin means no job can be queued after
				// the queue is cleared.
				IsCanceled = true;

				_queue.Clear();
			}
		}

		private void _ThreadFn(object o)
		{
			if (o == null || o.GetType().Equals(typeof(WorkFunction)) == false)
			{
				throw new InvalidOperationException();
			}

			WorkFunction fn;

			fn = (WorkFunction)o;

			// Run the first function and all the ones after it that it queue to us.
			do
			{
				try
				{
					// Exceptions from a job are swallowed so one failing job does not stop the
					// thread from draining the queue.
					fn(this);
				}
				catch
				{
				}

				fn = _GetNextWorkFn();
			}
			while (fn != null && IsCanceled == false);

			// Remove the thread from the list of active threads

			lock (_queue)
			{
				int tid = Thread.CurrentThread.ManagedThreadId;

				// Removal by managed id under the lock lets Wait see this thread as gone.
				_threads.RemoveAll(t => t.ManagedThreadId == tid);
			}
		}

		private WorkFunction _GetNextWorkFn()
		{
			WorkFunction fn;

			lock (_queue)
			{
				if (_queue.Count == 0)
				{
					fn = null;

					// The thread leaves the list under the same lock that found the queue empty, so
					// Begin starts a new thread for any job queued after this point.
					int tid = Thread.CurrentThread.ManagedThreadId;
					_threads.RemoveAll(t => t.ManagedThreadId == tid);
				}
				else
				{
					fn = _queue.Dequeue();
				}
			}

			return fn;
		}

		private Thread _GetFirstThread()
		{
			Thread t;

			lock (_queue)
			{
				if (_threads.Count == 0)
				{
					t = null;
				}
				else
				{
					t = _threads[0];
				}
			}

			return t;
		}
	}
}
