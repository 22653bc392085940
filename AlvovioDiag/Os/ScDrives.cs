using System;
using System.IO;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Records every logical drive with its type, file system and sizes.
	/// </summary>
	public class ScDrives : Collector
	{
		public override SdCmdTbl.Status Run()
		{
			Sql.TransactionBegin(Db);
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				FsDrive row = new FsDrive();
				row.Name = drive.Name;
				row.DriveType = (int)drive.DriveType;
				row.DriveTypeStr = Language.Append(drive.DriveType);
				row.Format = FsDriveTbl.Format.Unknown;
				row.VolumeLabel = string.Empty;
				// Format, label and sizes can only be read from a ready drive, e.g. not from an
				// empty CD drive; such a drive keeps zero sizes.
				try
				{
					if (drive.IsReady)
					{
						row.Format = GetFormat(drive.DriveFormat);
						row.VolumeLabel = drive.VolumeLabel;
						row.TotalSize = drive.TotalSize;
						row.TotalFreeSpace = drive.TotalFreeSpace;
						row.AvailableFreeSpace = drive.AvailableFreeSpace;
					}
				}
				catch (Exception) { }
				row.TotalSizeStr = MemorySize.ToText((ulong)row.TotalSize);
				row.TotalFreeSpaceStr = MemorySize.ToText((ulong)row.TotalFreeSpace);
				row.AvailableFreeSpaceStr = MemorySize.ToText((ulong)row.AvailableFreeSpace);
				row.Write(Db);
			}
			WriteView();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Succeeded;
		}

		private static FsDriveTbl.Format GetFormat(string format)
		{
			foreach (FsDriveTbl.Format known in Enum.GetValues(typeof(FsDriveTbl.Format)))
			{
				if (string.Equals(known.ToString(), format, StringComparison.OrdinalIgnoreCase))
					return known;
			}
			return FsDriveTbl.Format.Unknown;
		}

		private void WriteView()
		{
			Sql sql = new Sql(Db, FsDriveTbl.ToString());
			sql.AddFields(new Field[] { FsDriveTbl.Name_LTH, FsDriveTbl.Type_LTHD, FsDriveTbl.Format_LTHD,
				FsDriveTbl.VolumeLabel_LTH, FsDriveTbl.TotalSize_LTH, FsDriveTbl.TotalFreeSpace_LTH,
				FsDriveTbl.AvailableFreeSpace_LTH });
			sql.AddOrderBy(FsDriveTbl.Name_LTH, Sql.OrderBy.asc);
			new ScGridView(sql, new ObjectName(this), @"Os_LT\Info_LT\Drives_LT").Write(Db);
		}
	}
}
