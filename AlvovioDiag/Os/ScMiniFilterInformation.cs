/*
 * Gathers filter and filter-instance data into one table and then defines two grid views over it.
 * Run calls Collect and then WriteViews, both on the collector's Db. Collect lists the filters and
 * writes one row per filter tagged FilterType.Filter. It then fetches the instances of each filter
 * and writes them to the same table tagged FilterType.Instance. WriteViews splits that table back
 * apart by this tag.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.WinApi;


namespace Alvovio.Diag.Os 
{
	public class ScMiniFilterInformation : Collector 
	{
		public override SdCmdTbl.Status Run ()
		{
			// Collect is handed the collector's own Db, and WriteViews reads from that same
			// database.
			Collect (Db);
			
			WriteViews (Db);
			return SdCmdTbl.Status.Completed;
		}

		/// <summary>
		/// Nothing is written when no filters are found; instances are listed only for non-legacy
		/// filters reporting at least one instance.
		/// </summary>
		internal void Collect (Db db)
		{
			var flts = MiniFilterInformation.ListAllminiFilters();
			if (flts == null || flts.Count <= 0)
				return;
			WriteMiniFilters(flts);
			
			List<MiniFltInst> inst;
			foreach(var flt in flts)
			{
				// The instance lookup by filter name runs only when the filter reports a positive
				// count. Each filter's instances are written as a separate batch.
				if (flt.InstanceCount > 0)
				{
					inst = MiniFilterInformation.ListMiniFilterInstance(flt.FilterName);
					if (inst != null && inst.Count > 0)
						WriteMinifilterInstances(inst);
				}
			}
		
		}
		
		private void WriteMiniFilters (List<MiniFlt> MiniFlts)
		{
			MiniFilter minifilt;
			foreach(var flt in MiniFlts) 
			{
				minifilt = new MiniFilter();
				minifilt.FilterType = MiniFilterTbl.FilterType.Filter;
				minifilt.Name = flt.FilterName;
				// Legacy filters carry no instance count, altitude or frame, so only the altitude
				// is set, to 0.
				if (!flt.LegacyFilter)
				{
					minifilt.NumInstances = flt.InstanceCount;
					if (!string.IsNullOrEmpty(flt.Altitude))
					minifilt.Altitude = Convert.ToInt32(flt.Altitude);
					minifilt.Frame = flt.Frame;
				}
				else
					minifilt.Altitude = 0;
				minifilt.Write(this.Db);
			}
		
		}
		
		/// <summary>
		/// Instance rows share the filters' table and differ only by the FilterType.Instance tag.
		/// </summary>
		private void WriteMinifilterInstances (List<MiniFltInst> MiniFlts) 
		{
			MiniFilter minifilt;
			foreach(var flt in MiniFlts) 
			{
				minifilt = new MiniFilter();
				minifilt.FilterType = MiniFilterTbl.FilterType.Instance;
				minifilt.Name = flt.FilterName;
				if (!string.IsNullOrEmpty(flt.Altitude))
					minifilt.Altitude = Convert.ToInt32(flt.Altitude);
				minifilt.Frame = flt.Frame;
				minifilt.VolumeName = flt.VolumeName;
				minifilt.DriveLetter = flt.DriveLetter;
				// Name keeps the owning filter's name, so the instances view sorts by filter,
				// while the instance's own name goes into InstanceName.
				minifilt.InstanceName = flt.Name;
				minifilt.VlStatus = flt.Status;
				minifilt.Write(this.Db);
			}
		}
	
		/// <summary>
		/// Both grid views read the same table, one showing filter columns and one showing instance
		/// columns, each sorted by name.
		/// </summary>
		private void WriteViews (Db db)
		{
			var tbl1_sql = new Sql (db, MiniFilterTbl.ToString ());
			tbl1_sql.AddFields( new Field[]{ MiniFilterTbl.Name_LTH,
											 MiniFilterTbl.NumInstances_LTH,
											 MiniFilterTbl.Altitude_LTH,
											 MiniFilterTbl.Frame_LTH
			});
			// Comparing the tag's integer value keeps instance rows out of the filters view.
			tbl1_sql.Where.And(MiniFilterTbl.FilterTypeI, SqlWhere.Operator.Equal, (int)MiniFilterTbl.FilterType.Filter);
			tbl1_sql.AddOrderBy(MiniFilterTbl.Name_LTH,SqlInst.OrderBy.Ascending);
			((SdvView)(new ScGridView (tbl1_sql, this.Source, @"Os_LT\MiniFilters_LT\Filters_LT"))).Write (db);

			var tbl2_sql = new Sql (db, MiniFilterTbl.ToString ());
			tbl2_sql.AddFields( new Field[]{ MiniFilterTbl.Name_LTH,
											 MiniFilterTbl.VolumeName_LTH,
											 MiniFilterTbl.DriveLetter_LTH,
											 MiniFilterTbl.Altitude_LTH,
											 MiniFilterTbl.InstanceName_LTH,
											 MiniFilterTbl.VlStatus_LTH
			});
			tbl2_sql.Where.And(MiniFilterTbl.FilterTypeI, SqlWhere.Operator.Equal, (int)MiniFilterTbl.FilterType.Instance);
			tbl2_sql.AddOrderBy(MiniFilterTbl.Name_LTH,SqlInst.OrderBy.Ascending);
			((SdvView)(new ScGridView (tbl2_sql, this.Source, @"Os_LT\MiniFilters_LT\Instances_LT"))).Write (db);
		}
	}
}
