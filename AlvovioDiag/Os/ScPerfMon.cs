/*
 * Reads every counter of every instance in three named performance categories, writes one PerfMon
 * row per counter, and then adds a grid view of those rows sorted by category. The try blocks are
 * nested at three levels. An error while reading one instance's counters skips only the rest of
 * that instance. An error while listing instances skips the rest of that category. An error from
 * GetCategories or the outer loop ends the whole collection. In every case Run still commits and
 * returns Success.
 */
using System;
using System.Diagnostics;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Tables;
namespace Alvovio.Diag.Os {
	public class ScPerfMon: Collector {
		/// <summary>
		/// Base class method. Used by the framework to execute this script
		/// </summary>
		/// <returns>The status that determines the result of script cmd</returns>
		public override SdCmdTbl.Status Run() {

			// The counter rows and the view share this one transaction.
			Sql.TransactionBegin(Db);
            //Collecting selected performance counters
            CollectnPopulatePerfCounters();
            
			//Add Performance view
			AddView();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Success;
		}

        /// <summary>
        /// Collect the counter values of the disk, paging file and processor performance categories
        /// </summary>
        private void CollectnPopulatePerfCounters()
        {
            // One row object is reused for every counter. Each pass assigns all seven fields
            // before Write, so no value from the previous counter is left in them.
            PerfMon PerfMonTbl = new PerfMon();
            try
            {
                foreach (PerformanceCounterCategory PerfCounterCategoryObj in PerformanceCounterCategory.GetCategories())
                {
                    // Exact, case-sensitive name match. A category named any other way is skipped.
                    if (PerfCounterCategoryObj.CategoryName == "LogicalDisk" ||
                        PerfCounterCategoryObj.CategoryName == "Paging File" ||
                        PerfCounterCategoryObj.CategoryName == "ProcessorPerformance")
                    {
                        try
                        {
                            foreach (string instance in PerfCounterCategoryObj.GetInstanceNames())
                            {
                                try
                                {
                                    foreach (PerformanceCounter PerfCounterObj in PerfCounterCategoryObj.GetCounters(instance))
                                    {
                                            PerfMonTbl.Object = PerfCounterCategoryObj.CategoryName;
                                            PerfMonTbl.Instance = instance.ToString();
                                            PerfMonTbl.Counter = PerfCounterObj.CounterName;
                                            PerfMonTbl.ExplainText = PerfCounterObj.CounterHelp;
                                            // RawValue is the uncomputed sample, not a rate or
                                            // percentage, and it is stored as text.
                                            PerfMonTbl.Value = Convert.ToString(PerfCounterObj.RawValue);
                                            PerfMonTbl.TimeSpan = PerfCounterObj.InstanceLifetime.ToString();
                                            PerfMonTbl.Parent = PerfCounterObj.MachineName;
                                            PerfMonTbl.Write(Db);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception) {
            }
            
        }

		//Below method adds a new view of the database entry
		private void AddView() {
			Sql sql = new Sql(Db, PerfMonTbl.ToString());
			// Parent, which holds the machine name, is written for each row but is not one of the
			// view's columns.
			sql.AddFields(PerfMonTbl.Object_LTH, PerfMonTbl.Instance_LTH, PerfMonTbl.Counter_LTH, PerfMonTbl.Value_LTH, PerfMonTbl.TimeSpan_LTH, PerfMonTbl.ExplainText_LTH);
			// The query orders rows only by Object, the category name.
			sql.AddOrderBy(PerfMonTbl.Object_LTH, Sql.OrderBy.Ascending);
			ScGridView gridView = new ScGridView(sql, Source, "Os_LT\\Info_LT\\PerMonCounter_LT");
			gridView.Write(Db);
		}
	}
}
