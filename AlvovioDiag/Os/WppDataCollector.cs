using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Base of the collectors that set up a WPP trace session: its id, the log file, the size
	/// limit and the providers to trace.
	/// </summary>
	public abstract class WppDataCollector : Collector
	{
		protected string session_id;
		protected string base_filename;
		/// <summary>
		/// Megabytes; below 1 means no limit.
		/// </summary>
		protected int max_size_mb;
		protected List<ProviderSI> providers;
	}

	/// <summary>
	/// A trace provider of a WppDataCollector, given by its GUID string.
	/// </summary>
	public class ProviderSI
	{
		public string guid { get; private set; }

		public ProviderSI()
		{
		}

		public ProviderSI(string guid)
		{
			this.guid = guid;
		}
	}
}
