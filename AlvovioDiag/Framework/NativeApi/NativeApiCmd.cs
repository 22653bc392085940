using System;
using System.Threading;

namespace Alvovio.Diag.Framework.NativeApi
{
	/// <summary>
	/// Base of the native helper commands. A command runs on its own worker thread and the caller
	/// waits for it at most the given time; a command that does not finish in time, or that
	/// throws, makes Run throw.
	/// </summary>
	public abstract class NativeApiCmd
	{
		/// <summary>
		/// Milliseconds Run waits when the caller gives no time limit.
		/// </summary>
		public const int DefaultTimeout = 30000;

		/// <summary>
		/// Does the work of the command for the given input and returns its result.
		/// </summary>
		protected abstract object Execute(object input);

		public void Run<TOut>(out TOut output)
		{
			Run<object, TOut>(null, out output, DefaultTimeout);
		}

		public void Run<TOut>(out TOut output, int timeout)
		{
			Run<object, TOut>(null, out output, timeout);
		}

		public void Run<TIn, TOut>(TIn input, out TOut output, int timeout)
		{
			object result = null;
			Exception error = null;
			Thread worker = new Thread(delegate()
			{
				try
				{
					result = Execute(input);
				}
				catch (Exception ex)
				{
					error = ex;
				}
			});
			// A command left running after a time-out must not keep the process alive.
			worker.IsBackground = true;
			worker.Start();
			if (!worker.Join(timeout))
				throw new TimeoutException(string.Format("{0} did not finish within {1} ms.", GetType().Name, timeout));
			if (error != null)
				throw new InvalidOperationException(GetType().Name + " failed: " + error.Message, error);
			output = (TOut)result;
		}
	}
}
