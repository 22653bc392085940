/*
 * Gathers file versions for a fixed set of endpoint client components and writes them to the
 * database as one EPClientVersions record. Each table row pairs a display label with a file name,
 * and the file name is the key into the script item list.
 */
using System;
using System.Data.SqlTypes;

using static Alvovio.Diag.Framework.SdOs;
using Diag = Alvovio.Diag;
using Alvovio.Diag.Products;
using Status = Alvovio.Diag.Tables.SdCmdTbl.Status;
using Alvovio.Diag.Os;
using static Alvovio.Diag.Tables.FsFiles;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Tables.SdProdSettingTbl;
using Alvovio.Diag.Tables;
using System.Security.AccessControl;
using Alvovio.Diag;

namespace Alvovio.Diag.Products
{
	public class GetVersions : DataFormatter
	{
		public override Status Run()
		{
			Status sts = Status.Failure;
			string[,] epComponents = new string[6, 2] { 
				{ "SymEvent", "SYMEVENT.SYS" },
				{ "SymEvent", "SYMEVENT64x86.SYS" },
				{ "Auto-Protect User Mode Interface", "Srtsp32.dll" },
				{ "Auto-Protect User Mode Interface", "Srtsp64.dll" },
				{ "LiveUpdate", "LUALL.exe" },
				{ "LiveUpdate", "SepLiveUpdate.exe"} };

			EPClientVersions versions = new EPClientVersions();
			for (int i = 0; i < epComponents.GetLength(0); i++)
			{
				// Each row is tried on its own, so a missing lookup or a failed cast skips only
				// that component and the loop goes on.
				try
				{
					ScriptItem item;
					if (ScriptItemList.TryGetValue(epComponents[i, 1], out item))
					{
						ScFile scFile = (ScFile)item;
						Alvovio.Diag.Os.FileInfo fileInfo = Os.FileInfo.Lookup(Db, scFile.FileId);
						versions.VersionList.Add(new EPCVersion(epComponents[i, 0], epComponents[i, 1], fileInfo.NativePath, fileInfo.Version.Version));
					}
				}
				catch
				{
				}
			}

			// Success needs at least one version to be found, but the record is written even when
			// it is empty.
			if (versions.VersionList.Count > 0)
			{
				sts = Status.Success;
			}
			else
			{
				sts = Status.Error;
			}
			versions.Write(Db);
			return sts;
		}
	}

}
