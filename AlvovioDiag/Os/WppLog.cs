using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Os {

	/// <summary>
	/// Tracks sessions started in this process so StopTrace and CloseAllOpenTraceSessions can find
	/// them; entries are added only after Start succeeds.
	/// </summary>
	public static class WppLogController {
		static List<EtwSession> open_sessions = new List<EtwSession>();
		

		public static void StartTrace (string trace_id, IWppParameters settings) {
			EtwSession session = new EtwSession (settings.ProductName, trace_id);

			try {
				// A failed Start leaves the session out of the list, so a later StopTrace finds
				// nothing to stop for that ID.
				session.Start (CreateFilename (settings), settings.MaxFilesizeMB, settings.ProviderGuids);
				open_sessions.Add (session);
				}
			catch (Win32Exception ex) {
				App.Current.ExceptionMessage (new ObjectName(), ex, "Error enabling WPP logging.\nCode " + ex.NativeErrorCode + ": ");
				}
			}



		public static void StopTrace (string product_name, string trace_id) {
			foreach (EtwSession session in open_sessions) {
				// Only the first session matching both product and trace ID is stopped.
				if ((session.product == product_name) && (session.script_name == trace_id)) {
					session.Stop();
					open_sessions.Remove (session);
					// Leaving the loop right after Remove keeps the foreach from touching the
					// changed list.
					break;
					}
				}
			}



		/// <summary>
		/// Stops a session by its system name "product|trace_id", e.g. "Diag|net", so it reaches
		/// sessions the list doesn't hold.
		/// </summary>
		public static void StopPriorTrace (string product_name, string trace_id) {
			string name = product_name + "|" + trace_id;
			EventTracing.TraceControl ctrl = EventTracing.TraceControl.STOP_TRACE;

			using (EventTracing.Properties props = new EventTracing.Properties()) {

				EventTracing.ControlTrace (name, props, ctrl);
				}
			}



		internal static void RemoveTrace (EtwSession session) {
			open_sessions.Remove (session);
			}



		/// <summary>
		/// Appends the local start time to the base name, e.g. "C:\logs\trace" + "20240102_030405"
		/// + ".etl", with no separator between them.
		/// </summary>
		static string CreateFilename (IWppParameters settings) {
			string filename = System.IO.Path.Combine (settings.OutputDirectory, settings.BaseFilename);
			filename += DateTime.Now.ToString ("yyyyMMdd_HHmmss");
			return filename + ".etl";
			}



		/// <summary>
		/// Stop is called on every session before the list is cleared, so none are left in it.
		/// </summary>
		public static void CloseAllOpenTraceSessions() {
			foreach (var session in open_sessions) {
				session.Stop();
				}

			open_sessions.Clear();
			}
		}



	public class Provider {
		public string guid { get; private set; }

		/// <summary>
		/// Throws when guid is null or not a valid GUID string, as the parameterless constructor
		/// leaves it null.
		/// </summary>
		public static implicit operator Guid (Provider provider) {
			return new Guid (provider.guid);
			}

		public Provider() {}
		public Provider (string guid) {
			this.guid = guid;
			}
		}



	public abstract class WppLogger {
		protected string base_filename;
		protected int max_size_mb;

		public abstract string ProductShortName { get; }
		public abstract string SessionId { get; }
		public abstract string OutputDirectory { get; }
		public abstract List<Provider> ProviderList { get; }



		/// <summary>
		/// Fills defaults for the filename and size but throws when the session ID, directory or
		/// providers are missing.
		/// </summary>
		void Validate() {
			if (string.IsNullOrEmpty (SessionId))
				throw new ArgumentException ("Session ID is unspecified.");
			if (string.IsNullOrEmpty (OutputDirectory))
				throw new ArgumentException ("Output directory is unspecified.");
			if (string.IsNullOrEmpty (base_filename))
				base_filename = "trace";
			// Zero or negative sizes become -1, which WppParams passes as uint.MaxValue.
			if (max_size_mb < 1)
				max_size_mb = -1;	// unlimited
			if ((ProviderList == null) || (ProviderList.Count == 0))
				throw new ArgumentException ("No providerSI GUIDs specified.");
			}



		public void Enable() {
			Validate();
			var p = new WppParams (this);
			WppLogController.StartTrace (SessionId, p);
			}



		/// <summary>
		/// Stops the tracked session first, then by name, so one started before this process also
		/// stops.
		/// </summary>
		public void Disable() {
			if (string.IsNullOrEmpty (SessionId))
				throw new ArgumentException ("Session ID is not specified.");

			WppLogController.StopTrace (ProductShortName, SessionId);
			WppLogController.StopPriorTrace (ProductShortName, SessionId);
			}



		private class WppParams : IWppParameters {
			WppLogger enabler;

			public string ProductName { get { return enabler.ProductShortName; } }
			public ICollection<Guid> ProviderGuids { get; private set; }
			public string BaseFilename { get { return enabler.base_filename; } }
			public string OutputDirectory { get { return enabler.OutputDirectory; } }
			/// <summary>
			/// Casting -1 gives uint.MaxValue, the unlimited marker.
			/// </summary>
			public uint MaxFilesizeMB { get { return (uint) enabler.max_size_mb; } }



			public WppParams (WppLogger e) {
				enabler = e;
				ProviderGuids = new List<Guid>();
				// Each Provider converts to Guid implicitly here, so a bad GUID string throws
				// during Enable.
				foreach (Provider provider_entry in e.ProviderList)
					ProviderGuids.Add (provider_entry);
				}
			}

		}
	}
