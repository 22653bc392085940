/*
 * Reads and collects Windows special folder paths. WinFolders.Run asks GetWinFolders for the
 * native folder list and writes each entry as a ShFolder OsVar, then writes a view, all in one
 * transaction. WinFolder.Lookup later reads those rows, together with Environment and Registry
 * variables, into one object, using an empty string for any value not found.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.NativeApi;
using Alvovio.Diag.Framework.NativeApi.Cmd;
using Alvovio.Diag.Tables;
using ST = Alvovio.Diag.Tables.SdCmdTbl.Status;
using OsArchitecture = Alvovio.Diag.Framework.SdOs.OsArchitecture;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Windows folder locations read from the database.
	/// </summary>

	public class WinFolder {

		#region Properties

		public string Desktop { get; private set; }
		public string DesktopCommon { get; private set; }
		public string Startup { get; private set; }
		public string StartupCommon { get; private set; }
		public string ProgramFiles { get; private set; } 
		public string ProgramFilesX86 { get; private set; }
		public string ProgramFilesCommon { get; private set; }
		public string ProgramFilesCommonX86 { get; private set; }
		public string System { get; private set; }
		public string SystemX86 { get; private set; }
		public string Windows { get; private set; }
		public string SystemDrive { get; private set; }

		#endregion

		#region Lookup

		public static WinFolder Lookup(Db db)
		{
			// The SdSystem record is needed only for its Architecture, to decide whether SystemX86
			// may be derived below.
			SdSystem sdSystem = SdSystem.Lookup(db, App.Current.ExecutionDir);

			WinFolder winFolder = new WinFolder();

			// Each lookup takes a variable type and name; an absent row yields the string.Empty
			// default.
			winFolder.SystemDrive = OsVarTbl.Get<string>(db, OsVarTbl.VarType.Environment, "SystemDrive", string.Empty);
			// Windows is read from the Registry variables, not the environment, and is also the
			// base for the derived SystemX86.
			winFolder.Windows = OsVarTbl.Get<string>(db, OsVarTbl.VarType.Registry, "windir", string.Empty);
			winFolder.Desktop = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.ShFolder, "Desktop", string.Empty);
			winFolder.DesktopCommon = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.ShFolder, "CommonDesktopDirectory", string.Empty);
			winFolder.Startup = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.ShFolder, "Startup", string.Empty);
			winFolder.StartupCommon = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.ShFolder, "CommonStartup", string.Empty);
			winFolder.System = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.ShFolder, "System", string.Empty);
			winFolder.SystemX86 = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.ShFolder, "SystemX86", string.Empty);

			// If SystemX86 was not recorded on a 64-bit OS, it is derived from Windows. For
			// example, C:\Windows becomes C:\Windows\SysWOW64.
			if (sdSystem.Architecture == OsArchitecture.Arch_64 && string.IsNullOrEmpty(winFolder.SystemX86)) {
				// If Windows is empty too, Path.Combine returns just "SysWOW64".
				winFolder.SystemX86 = Path.Combine(winFolder.Windows, @"SysWOW64");
			}

			// The Program Files paths come from the Environment variables; on a 32-bit OS the
			// (x86) names are simply left empty if absent.
			winFolder.ProgramFiles = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.Environment, "ProgramFiles", string.Empty);
			winFolder.ProgramFilesX86 = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.Environment, "ProgramFiles(x86)", string.Empty);
			winFolder.ProgramFilesCommon = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.Environment, "CommonProgramFiles", string.Empty);
			winFolder.ProgramFilesCommonX86 = 
				OsVarTbl.Get<string>(db, OsVarTbl.VarType.Environment, "CommonProgramFiles(x86)", string.Empty);

			return winFolder;
		}

		#endregion
	}

	/// <summary>
	/// Collector for Windows Special Folders (sometimes called "Known Folders").
	/// </summary>
	public class WinFolders : Collector {

		public const string CSIDL_PROGRAM_FILES_COMMON	= "CommonProgramFiles";
		public const string CSIDL_PROGRAM_FILES			= "ProgramFiles";
		public const string CSIDL_PROGRAM_FILESX86		= "ProgramFilesX86";
		public const string CSIDL_COMMON_APPDATA		= "CommonApplicationData";

		#region Run

		public override ST Run ()
		{
			// One OsVar is reused for every folder; only Name and Value change per row, written as
			// native-view ShFolder variables.
			OsVar osVar = new OsVar();
			osVar.VarType = OsVarTbl.VarType.ShFolder;
			osVar.SystemView = SystemView.Native;

			Sql.TransactionBegin(Db);

			// Get the native folder information.
			try {
				
				List<GetWinFolders.WinFolderInfo> wfis;
				// Fills wfis with one entry per folder; each entry's Name and Path become one row.
				new GetWinFolders().Run(out wfis, 30000);
				foreach(GetWinFolders.WinFolderInfo wfi in wfis) {
					osVar.Name = wfi.Name;
					osVar.Value = wfi.Path;
					osVar.Write(Db);
				}
				
			} catch (Exception) {
			}

			// Up-level Collection of shell folders.
			OsDosEnvironment.WriteView(Db, new ObjectName(this));

			// The view is written even if folder collection threw, since that exception is
			// swallowed above.
			Sql.TransactionEnd(Db);

			return ST.Success;
		}

		#endregion
	}

}
