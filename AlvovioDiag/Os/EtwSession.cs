using System;
using System.Collections.Generic;
using System.ComponentModel;

using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// One event tracing (WPP) session writing the events of some providers to a log file. The
	/// system knows it by the name "product|script_name".
	/// </summary>
	public class EtwSession
	{
		public string product { get; private set; }
		public string script_name { get; private set; }

		private UInt64 _handle;
		private List<Guid> _providers = new List<Guid>();

		public EtwSession(string product, string script_name)
		{
			this.product = product;
			this.script_name = script_name;
		}

		public string Name
		{
			get { return product + "|" + script_name; }
		}

		/// <summary>
		/// Starts the session and enables the providers in it. With a size limit the file is
		/// circular, keeping the latest events; uint.MaxValue means no limit and a sequential
		/// file. Throws Win32Exception when the session cannot be started or a provider cannot be
		/// enabled; a session that was started is stopped again then.
		/// </summary>
		public void Start(string filename, uint maxFilesizeMB, ICollection<Guid> providers)
		{
			using (EventTracing.Properties properties = new EventTracing.Properties())
			{
				properties.LoggerName = Name;
				properties.LogFileName = filename;
				if (maxFilesizeMB == uint.MaxValue)
				{
					properties.Header.t.LogFileMode = EventTracing.LoggingMode.Sequential;
				}
				else
				{
					properties.Header.t.LogFileMode = EventTracing.LoggingMode.Circular;
					properties.Header.t.MaximumFileSize = maxFilesizeMB;
				}
				EventTracing.StartTrace(ref _handle, Name, properties).ThrowIfNotSuccess();
			}

			try
			{
				foreach (Guid provider in providers)
				{
					EventTracing.EnableTrace(provider, _handle).ThrowIfNotSuccess();
					_providers.Add(provider);
				}
			}
			catch (Win32Exception)
			{
				Stop();
				throw;
			}
		}

		/// <summary>
		/// Disables the providers and stops the session; errors are ignored, since the session
		/// may already have been stopped from outside.
		/// </summary>
		public void Stop()
		{
			foreach (Guid provider in _providers)
				EventTracing.DisableTrace(provider, _handle);
			_providers.Clear();
			using (EventTracing.Properties properties = new EventTracing.Properties())
			{
				EventTracing.ControlTrace(_handle, properties, EventTracing.TraceControl.Stop);
			}
		}
	}
}
