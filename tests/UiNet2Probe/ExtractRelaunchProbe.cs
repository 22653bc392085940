using System;
using System.Collections.Generic;
using EventLog = System.Diagnostics.EventLog;
using EventLogEntryType = System.Diagnostics.EventLogEntryType;
using System.IO;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.Net2;
using Alvovio.Help;
using Alvovio.Help.Globals;

namespace Alvovio.Diag.Tests
{
	/// <summary>
	/// The steps of UiNet2ExtractRelaunchTests, each a start of the program as Program.Main runs it:
	///   report DEST [FILE]   a new session that collects FILE (FileInfoCollector) and the Application event
	///                        log (ScEventLog over Mono's local event log, one entry written first), saved
	///                        into DEST as -s saves it, its database copied to DEST/session.sdb; "product: "
	///                        and the short name of each product row;
	///   OPTIONS...           the start with that command line (-extractfiles, -extractevtlogs, -relaunch):
	///                        "message: " and the text a refused extraction ends with; after a relaunch
	///                        "product: " and the short name of each product row of the session.
	/// </summary>
	static class ExtractRelaunchProbe
	{
		internal static int Run(string[] args)
		{
			// The event log of this test machine: a folder in the probe's temp folder.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), "eventlog"));

			if (args[0] == "report")
			{
				StartupSymHelp report = Probe.Start("-dest", args[1]);
				using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
				{
					long uid;
					if (args.Length > 2)
					{
						new FileInfoCollector(db).CollectWholeFile(out uid, args[2], SystemView.Source);
					}
					foreach (Product product in TableRow<Product, SdProdTbl>.LookupList(db))
					{
						Console.WriteLine("product: " + product.ShortName);
					}
				}
				if (!EventLog.SourceExists("AlvovioDiagTest"))
				{
					EventLog.CreateEventSource("AlvovioDiagTest", "Application");
				}
				EventLog.WriteEntry("AlvovioDiagTest", "The scan engine stopped.", EventLogEntryType.Error, 7);
				new ScEventLog { LogName = "Application" }.DirectCmd(new ObjectName(), null);
				App.Current.SilentSave();
				// The session database as a run that reboots leaves it.
				File.Copy(App.Current.Sdb.FileNameInTemp, Path.Combine(args[1], "session.sdb"));
				Probe.End();
				return 0;
			}

			StartupSymHelp startup = Probe.Start(args);
			try
			{
				switch (startup.RunMode)
				{
					case RunMode.ExtractFiles:
						SymHelp.Current.ExtractFiles();
						break;
					case RunMode.ExtractEvtLogs:
						SymHelp.Current.ExtractEvtLogs();
						break;
					case RunMode.ReopenSdb:
						using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
						{
							foreach (Product product in TableRow<Product, SdProdTbl>.LookupList(db))
							{
								Console.WriteLine("product: " + product.ShortName);
							}
						}
						break;
				}
			}
			catch (IOException ex)
			{
				Console.WriteLine("message: " + ex.Message);
			}
			Probe.End();
			return 0;
		}
	}
}
