/*
 * Lists the handles held open by processes with configured names and records each one in
 * OpenedFilesTbl. ScOwnerProcess carries one process name. ScFilesOpenedByProcess holds a list of
 * them, filled from markup child elements through the ContentProperty attribute. On Run it
 * resolves each name to its running processes and inserts one row per opened object.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System;
using System.Windows.Markup;
using System.Diagnostics;
using Process = System.Diagnostics.Process;

namespace Alvovio.Diag.Os
{
	public class ScOwnerProcess : ScriptItem 
	{
		public string OwnerProcessName {get; set;}
	}
	
	[ContentProperty("ProcessList")]
	public class ScFilesOpenedByProcess : Collector 
	{
		public List<ScOwnerProcess> ProcessList { get; set;}
		
		/// <summary>
		/// Starts with an empty list, so Run with no entries inserts nothing and returns Completed.
		/// </summary>
		public ScFilesOpenedByProcess()
		{
			ProcessList = new List<ScOwnerProcess>();	
		}

		public override SdCmdTbl.Status Run ()
		{
			foreach(var proc in ProcessList)
			{
				// The catch covers all processes of one name, so an exception ends work on that
				// name and moves on to the next; rows already inserted stay in place.
				try
				{
					Process[] processes = System.Diagnostics.Process.GetProcessesByName(proc.OwnerProcessName);
					foreach (Process ps in processes)
					{
						var objInfoList = Alvovio.Diag.Framework.WinApi.OpenedObjectInfo.GetObjectsOpenedBy(ps.Id);
						foreach (Alvovio.Diag.Framework.WinApi.OpenedObjectInfo objInfo in objInfoList)
						{
							WriteOpenedFileInfo(Db,objInfo);
						}
					}
				}
				catch 
				{
					continue;		
				}
			}
			return SdCmdTbl.Status.Completed;
		}
	
		private void WriteOpenedFileInfo(Db db, Alvovio.Diag.Framework.WinApi.OpenedObjectInfo objInfo) {
			var sql = new Sql<OpenedFilesTbl> (db);
			sql.AddField(OpenedFilesTbl.HandleID_LTH, objInfo.HandleID);
			sql.AddField(OpenedFilesTbl.ObjectName_LTH, objInfo.Name);
			sql.AddField(OpenedFilesTbl.ObjectType_LTH, (int)objInfo.Type);
			sql.AddField(OpenedFilesTbl.OwnerPID, objInfo.OwnerID);
			sql.Insert(Alvovio.Diag.Framework.DbException.Throw.No);
		}
	}
}
