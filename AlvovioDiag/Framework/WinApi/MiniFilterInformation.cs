using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Alvovio.Diag.Framework.NativeApi;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// One file system minifilter as the filter manager lists it.
	/// </summary>
	public class MiniFlt
	{
		public string FilterName { get; set; }
		public int InstanceCount { get; set; }
		public string Altitude { get; set; }
		public int Frame { get; set; }
		/// <summary>
		/// A legacy filter driver has no instances, altitude or frame.
		/// </summary>
		public bool LegacyFilter { get; set; }
	}

	/// <summary>
	/// One instance of a minifilter, attached to one volume.
	/// </summary>
	public class MiniFltInst
	{
		public string FilterName { get; set; }
		public string VolumeName { get; set; }
		/// <summary>
		/// "C:" style name of the volume, or empty when the volume has no drive letter.
		/// </summary>
		public string DriveLetter { get; set; }
		public string Altitude { get; set; }
		public string Name { get; set; }
		public int Frame { get; set; }
		public string Status { get; set; }
	}

	/// <summary>
	/// Lists minifilters and their instances from the filter manager's tool, fltmc.
	/// </summary>
	public static class MiniFilterInformation
	{
		/// <summary>
		/// Every loaded filter; throws when fltmc cannot be run.
		/// </summary>
		public static List<MiniFlt> ListAllminiFilters()
		{
			List<MiniFlt> filters = new List<MiniFlt>();
			// Columns: Filter Name, Num Instances, Altitude, Frame.
			foreach (string[] row in ReadTable(CommandOutput.Run("fltmc.exe", "filters")))
			{
				MiniFlt filter = new MiniFlt();
				filter.FilterName = Column(row, 0);
				// A legacy filter shows "<Legacy>" where the instance count would be.
				filter.LegacyFilter = Column(row, 1).IndexOf("Legacy", StringComparison.OrdinalIgnoreCase) >= 0;
				if (!filter.LegacyFilter)
				{
					int number;
					if (int.TryParse(Column(row, 1), out number))
						filter.InstanceCount = number;
					filter.Altitude = Column(row, 2);
					if (int.TryParse(Column(row, 3), out number))
						filter.Frame = number;
				}
				filters.Add(filter);
			}
			return filters;
		}

		/// <summary>
		/// The instances of one filter; throws when fltmc cannot be run.
		/// </summary>
		public static List<MiniFltInst> ListMiniFilterInstance(string filterName)
		{
			List<MiniFltInst> instances = new List<MiniFltInst>();
			// Columns: Filter, Volume Name, Altitude, Instance Name, Frame, SprtFtrs, VlStatus;
			// older systems have no SprtFtrs column.
			foreach (string[] row in ReadTable(CommandOutput.Run("fltmc.exe", "instances -f \"" + filterName + "\"")))
			{
				MiniFltInst instance = new MiniFltInst();
				instance.FilterName = Column(row, 0);
				instance.VolumeName = Column(row, 1);
				instance.DriveLetter = Regex.IsMatch(instance.VolumeName, @"^[A-Za-z]:$") ? instance.VolumeName : string.Empty;
				instance.Altitude = Column(row, 2);
				instance.Name = Column(row, 3);
				int frame;
				if (int.TryParse(Column(row, 4), out frame))
					instance.Frame = frame;
				instance.Status = row.Length > 6 ? Column(row, 6) : (row.Length > 5 ? Column(row, 5) : string.Empty);
				instances.Add(instance);
			}
			return instances;
		}

		private static string Column(string[] row, int index)
		{
			return index < row.Length ? row[index] : string.Empty;
		}

		/// <summary>
		/// Splits the rows of a fltmc table into columns. The line of dashes under the header
		/// gives where each column starts; each cell runs to the start of the next column.
		/// </summary>
		private static List<string[]> ReadTable(string output)
		{
			List<string[]> rows = new List<string[]>();
			List<int> starts = null;
			using (StringReader reader = new StringReader(output))
			{
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
				{
					if (starts == null)
					{
						if (Regex.IsMatch(line, @"^\s*-+(\s+-+)*\s*$"))
						{
							starts = new List<int>();
							foreach (Match group in Regex.Matches(line, "-+"))
								starts.Add(group.Index);
						}
						continue;
					}
					if (line.Trim().Length == 0)
						continue;
					string[] cells = new string[starts.Count];
					for (int i = 0; i < starts.Count; i++)
					{
						int start = starts[i];
						int end = (i + 1 < starts.Count) ? starts[i + 1] : line.Length;
						cells[i] = start < line.Length ? line.Substring(start, Math.Min(end, line.Length) - start).Trim() : string.Empty;
					}
					rows.Add(cells);
				}
			}
			return rows;
		}
	}
}
