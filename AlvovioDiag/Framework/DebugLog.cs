/*
 * Single, process-wide logger that appends one tab-separated line per entry (short date and time,
 * routine, entry type, message) to a file. Initialize must come first: it sets the file name and
 * writing flag, can delete an existing file, and then writes the first entry. Each write is
 * serialized by one static lock and opens, writes and closes the file, so every entry is on disk
 * once Write returns. The shorter overloads take the routine name from the calling method's stack
 * frame. DisplayExceptionError shows an exception's details in a message box when asked to.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

namespace Alvovio.Diag.Framework
{
	public class DebugLog
	{
		public enum LogStatus
		{
			NoFile,				// No Log File
			Writing,			// Have a Log File and it is writing
			NotWriting,			// Have a Log File and it is NOT writing
		}

		/// <summary>
		/// The aliases share the value of Error or Info, so an entry logged as Warning can't be
		/// told apart from Error in the file.
		/// </summary>
		public enum EntryType : int
		{
			Error,
			Exception,
			Info,
			Enter,
			Exit,
			Critical = Error,
			Warning = Error,
			InfoSummary = Info,
			Advisory = Info,
			Debug = Info,
			Trace = Info,
			Log = Info,
			Blank = Info
		};

		public static DebugLog Current
		{
			get { return _Instance; }
		}

		public string FileName { get; private set; }
		public bool IsWriting { get; set; }
		/// <summary>
		/// NoFile until Initialize has set a non-empty file name; after that it only reflects
		/// IsWriting.
		/// </summary>
		public LogStatus Status
		{
			get
			{
				LogStatus ret = LogStatus.NoFile;
				if (!string.IsNullOrEmpty(FileName))
				{
					ret = IsWriting ? LogStatus.Writing : LogStatus.NotWriting;
				}
				return ret;
			}
		}

		private static readonly DebugLog _Instance = new DebugLog();
		private static readonly object padlock = new object();

		static DebugLog()
		{ 
		}

		private DebugLog()
		{
		}

		/// <summary>
		/// Initializes a new instance of the DebugLog class.
		/// </summary>
		/// <param name="fileName">Fully qualified path and file name for refular file operations</param>
		/// <param name="isWriting">Indicates whether to write to the log file</param>
		/// <param name="isNewFile">Indicates whether to overwrite any existing log file with same path and name</param>
		public void Initialize(string fileName, bool isWriting, bool isNewFile)
		{
			if (isNewFile)
			{
				lock (padlock)
				{
					if (File.Exists(fileName))
					{
						File.Delete(fileName);
					}
				}
			}
			FileName = fileName;
			IsWriting = isWriting;
			Write("Db.DebugLog", DebugLog.EntryType.Info, "New log created");
		}

		public void Write(DebugLog.EntryType type)
		{
			// Frame 1 is the method that called this overload, so the routine is logged as that
			// method's type and name.
			MethodBase mb = (new StackFrame(1)).GetMethod();
			Write(string.Format("{0}.{1}", mb.ReflectedType.FullName, mb.Name), type, string.Empty);
		}

		public void Write(DebugLog.EntryType type, string error)
		{
			MethodBase mb = (new StackFrame(1)).GetMethod();
			Write(string.Format("{0}.{1}", mb.ReflectedType.FullName, mb.Name), type, error);
		}

		public void WriteAlways(DebugLog.EntryType type, string error)
		{
			MethodBase mb = (new StackFrame(1)).GetMethod();
			// The flag is forced on for one entry and then put back, but nothing is written while
			// no file name is set.
			bool writeState = Current.IsWriting;
			Current.IsWriting = true;
			Write(string.Format("{0}.{1}", mb.ReflectedType.FullName, mb.Name), type, error);
			Current.IsWriting = writeState;
		}

		public void Write(string routine, DebugLog.EntryType type, string error)
		{
			// Entries are dropped without error until a file name is set or while writing is
			// turned off.
			if (string.IsNullOrEmpty(FileName) || !IsWriting)
			{
				return;
			}

			lock (padlock)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("{0} {1}\t{2}\t{3}\t{4}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), routine, type.ToString(), error);
				try
				{
					// AppendText creates the file if it is missing; any failure to open or write
					// is dropped by the empty catch.
					TextWriter wrt = TextWriter.Synchronized(File.AppendText(FileName));
					
					wrt.WriteLine(sb.ToString());
					wrt.Flush();
					wrt.Close();
				}
				catch (Exception)
				{
				}
			}
		}
	}

	/// <summary>
	/// Does all its work in the constructor: shows the exception's source, message and stack trace
	/// only when isDisplayError is true.
	/// </summary>
	public class DisplayExceptionError<T> where T : System.Exception
	{
		public DisplayExceptionError(T toDisplay, bool isDisplayError)
		{
			if (isDisplayError)
			{
				string message = string.Format("Error from: {0}.\nMessage: {1}\nStackTrace: {2}", toDisplay.Source, toDisplay.Message, toDisplay.StackTrace);
				MessageBox.Show(message);
			}
		}
	}
}
