using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products.BEDB
{
	public class ScEnumB2DContents : Collector
	{
		protected override bool AddNameToSource { get { return true; } }

		SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.Collected;

		public override SdCmdTbl.Status Run()
		{
			List<string> B2DPaths = GetB2DFolders();
			EnumB2DPaths(B2DPaths);
			// If nothing set an error status and there was no disk storage folder to collect, the
			// run is reported as NotApplicable rather than Collected.
			if( _CmdStatus == SdCmdTbl.Status.Collected && B2DPaths.Count == 0 )
			{
				_CmdStatus = SdCmdTbl.Status.NotApplicable;
			}
			return _CmdStatus;
		}

		// If any errors are encountered in these functions we want the status of the collector
		// to be CollectedWithErrors, but GetData() in framework is setting the status to Collected
		// because it doesn't know about the errors in these functions.
		// Hence _CmdStatus has been established and a check is made after the output of the 
		// functions to see if it needs changing.
		// Let's make the assumption that SdCmdTbl.Status.Collected is the only thing that will
		// overwrite _CmdStatus.
		// Originally planned to try to override GetData() but seemed easier to do it this way.

		internal List<string> GetB2DFolders()
		{
			var B2DPaths = new List<string>();

			try
			{
				var BEDB_Ins = new ScBEDB();

				BEDB_Ins.Name = Name;

				var Extract_DiskAreas = new Sc_BEDbBtoD();

				BEDB_Ins.BEDB_Commands.Add(Extract_DiskAreas);

				// This first runs the BtoD extraction into Db, and the lookup below reads from it.
				// The order of these steps matters.
				BEDB_Ins.DirectCmd(new ObjectName(),Name);

				var B2D = new SqlWhere();

				// Only rows whose device GUID is not a single space are kept. Other rows are
				// treated as having no disk storage folder.
				B2D.And( BEDB_BtoDTbl.BEDB_BtoD_DevGUID_LTH, SqlWhere.Operator.NotEqual , " " );

				var Paths = new List<BEDB_BtoD>(TableRow<BEDB_BtoD, BEDB_BtoDTbl>.LookupList(Db, B2D));
				foreach( BEDB_BtoD P in Paths )
				{
					B2DPaths.Add(P.DevPath);
				}
			}
			catch( Exception Ex )
			{
				// On failure an empty or partial list is returned, so EnumB2DPaths simply collects
				// fewer folders, and the run is reported as CollectedWithErrors.
				_CmdStatus = SdCmdTbl.Status.CollectedWithErrors;
				Log(new CmdLogEntry(new ObjectName(), SdCmdLogTbl.EntryType.Error,
						"Exception Caught in GetB2DFolders(): " + Ex.ToString() + Environment.NewLine + Ex.StackTrace));
			}

			return B2DPaths;
		}

		internal void EnumB2DPaths(List<string> B2DPaths)
		{
			try
			{
				// Capacity can be above zero even when the list is empty. An empty list then runs
				// DirCmd with no folders.
				if( B2DPaths.Capacity > 0 )
				{
					ScDirs DirCmd = new ScDirs();
					DirCmd.Name = Name;
					foreach( string P in B2DPaths )
					{
						var Path = new ScDir();
						Path.Path = P;
						Path.SystemView = SystemView.Alvovio;
						Path.ExpandBy = Expand.By.Keep;
						// Each folder is collected recursively, with its whole tree below it.
						Path.Collect = ScDir.CollectType.Recursive ;
						// Folders that are missing are skipped rather than reported as errors.
						Path.IsErrorIfNotPresent = false;
						DirCmd.Dirs.Add( Path );
					}

					DirCmd.DirectCmd(new ObjectName(), Name);
				}
			}
			catch( Exception Ex )
			{
				_CmdStatus = SdCmdTbl.Status.CollectedWithErrors;
				Log(new CmdLogEntry(new ObjectName(), SdCmdLogTbl.EntryType.Error,
						"Exception Caught in EnumB2DPaths(): " + Ex.ToString() + Environment.NewLine + Ex.StackTrace));
			}
		}
	}
}
