using System;

using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;

using Alvovio.Diag.Tables;
using Process = Alvovio.Diag.Framework.WinApi.Process;

namespace Alvovio.Diag.Os {
	/// <summary>
	/// Collects the group policy result report. This class contains the hard-coded
	/// GPResult command line.
	/// </summary>
	public class ScGroupPolicy: Collector {
		/// <summary>
		/// Provides progress dialog with text
		/// </summary>
		/// <returns> 
		/// Progress dialog text
		/// </returns>
		public override string ProgressOperation {
			get {return "Collecting group policy";}
		}

		/// <summary>
		/// Base class method. Used by the framework to execute this script
		/// </summary>
		/// <returns>
		/// The status that determines the result of script cmd
		/// </returns>
		public override SdCmdTbl.Status Run() {
			// Save the report in HTML
			string filename = TrySaveToHTML();
			// Check if html file exist. If not, use /Z option to save the report as text
			if (String.IsNullOrEmpty(filename) || !File.Exists(filename)) {
				filename = TrySaveToText();
			}
			// Fail if neither report file exists
			if (String.IsNullOrEmpty(filename) || !File.Exists(filename)) {
				return SdCmdTbl.Status.Failure;
			}
			// Collect the gpresult report
			return Collect(filename);
		}
		
		/// <summary>
		/// gpresult /h writes the HTML file itself, so only a null result counts as failure here.
		/// Run still checks that the file exists.
		/// </summary>
		private string TrySaveToHTML() {
			var filename = System.IO.Path.Combine(App.Current.PrivateTempDir, "GPReport.html");
			var output = Process.RunNonElevated("gpresult.exe", new string[] {"/h", filename}, null);
			return null == output ? null : filename;
		}
		
		private string TrySaveToText() {
			// Save the report in text
			var filename = System.IO.Path.Combine(App.Current.PrivateTempDir, "GPReport.txt");
			// /Z prints the report to standard output, so the text is saved here. StreamWriter
			// replaces any earlier GPReport.txt.
			var output = Process.RunNonElevated("gpresult.exe", new string[] {"/Z"}, null);
			if (null != output) {
				using (var fileStream = new StreamWriter(filename)) {
					fileStream.Write(output);
				}
				return filename;
			}
			return null;
		}
		
		/// <summary>
		/// Method that is the real work horse on collecting Group policy text file
		/// </summary>
		/// <returns>
		/// The status that determines the result of script cmd
		/// </returns>
		private SdCmdTbl.Status Collect(string filename) {
			var formatType = FsFiles.FormatType.Text;
			// The format follows the extension, so a report from TrySaveToText is always collected
			// as Text.
			if ( filename.ToLowerInvariant().EndsWith(".html") ) {
				formatType = FsFiles.FormatType.HTML;
			}
			// Collect the file
			var FileInfoCollector = new FileInfoCollector(Db);
			var textFileCollector = new TextFileCollector(filename, SystemView.Present, formatType);
			long fileid = textFileCollector.Collect(Db, FileInfoCollector);
			// A file id of 0 means nothing was stored. No view is written then, yet Success is
			// still returned.
			if (fileid != 0) {
				var vtf = new ViewTextFile();
				vtf.FileId = fileid;
				vtf.Format = formatType;
				vtf.Path = "Permissions_LT\\GroupPolicy_LT";
				vtf.Source = new ObjectName();
				vtf.Write(Db);
			}
			return SdCmdTbl.Status.Success;
		}
	} //End ScGroupPolicy
}
