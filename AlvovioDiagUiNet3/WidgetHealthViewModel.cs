/*
 * Fills the health widget with percentage gauges: Col0List holds memory and CPU, and Col1List
 * holds one gauge per drive. When Created fires, memory and drives are read over one database
 * connection. CPU is then sampled on a BackgroundWorker, so its gauge lands last in Col0List.
 * Failures are swallowed: a failed memory lookup leaves its gauge out, and a database error stops
 * adding drives.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Alvovio.Diag.Framework;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    internal class WidgetHealthViewModel : UserControlViewModel<WidgetHealth>
    {
        /// <summary>
        /// Written by the worker thread and read in the completion handler; it stays 0 if sampling
        /// fails, so the CPU gauge then shows 0.
        /// </summary>
        private int _CpuPercent;
        public ObservableCollection<HealthStatus> Col0List { get; private set; }
        public ObservableCollection<HealthStatus> Col1List { get; private set; }

        BackgroundWorker _BgWorker = new BackgroundWorker();

        internal WidgetHealthViewModel(WidgetHealth widgetHealth)
            : base(widgetHealth)
        {
            Created += WidgetHealthViewModel_Created;
        }
        
        private void WidgetHealthViewModel_Created(object sender, object eventArgs)
        {
            Col0List = new ObservableCollection<HealthStatus>();


            using (Db db = App.Current.Sdb.OpenDb())
            {
                //--------
                // Memory.
                try
                {
                    // If the lookup or the conversion throws, the catch below skips the memory
                    // gauge and raises no notification.
                    Alvovio.Diag.Os.Memory memory = DbVarClass<Alvovio.Diag.Os.Memory>.Lookup(db, App.Current.ExecutionDir);
                    Col0List.Add(new HealthStatus(new HealthStatusModel("Memory", new HealthGaugeModel(Convert.ToInt32(memory.MemoryLoad), 90, 80))));
                    OnPropertyChanged("Col0List");
                }
                catch (Exception)
                {
                }

                Col1List = new ObservableCollection<HealthStatus>();

                // Drives.
                AddDrives(db);
                OnPropertyChanged("Col1List");
            }

            // Add cpu last.
            _BgWorker.DoWork += CpuWorkerThread;
            _BgWorker.RunWorkerCompleted += CpuWorkerThreadCompleted;
            // The worker starts after the database work; the CPU sample then takes about two
            // seconds off the calling thread.
            _BgWorker.RunWorkerAsync();
        }

        private void AddDbVarStatus(string dbVarValue, string name, int percentError, int percentWarning)
        {
            using (Db db = App.Current.Sdb.OpenDb())
            {
                int memPer = Alvovio.Diag.Framework.DbVar.Get<int>(db, dbVarValue);
                Col0List.Add(new
                    HealthStatus(new HealthStatusModel(name, new HealthGaugeModel(memPer, percentError, percentWarning))));
            }
        }

        private void AddDrives(Db db)
        {
            try
            {
                Sql<FsDriveTbl> driveTbl = new Sql<FsDriveTbl>(db);
                driveTbl.AddFields(FsDriveTbl.Name_LTH, FsDriveTbl.TotalSizeI_LTH,
                    FsDriveTbl.TotalFreeSpaceI_LTH);
                driveTbl.AddOrderBy(FsDriveTbl.Name_LTH, SqlInst.OrderBy.Ascending);
                // Drive rows whose TotalFreeSpace_LTH field equals the character '0' are excluded
                // by this filter.
                driveTbl.Where.And<char>(FsDriveTbl.TotalFreeSpace_LTH, SqlWhere.Operator.NotEqual, '0');
                System.Data.DataTable dataTable = driveTbl.ExecuteRows(DbException.Throw.Yes);
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    // ItemArray positions follow the AddFields order: 0 is the name, 1 the total
                    // size, 2 the free space.
                    float totalSize = SdConvert.ChangeType<float>(row.ItemArray[1].ToString());
                    float freeSpace = SdConvert.ChangeType<float>(row.ItemArray[2].ToString());
                    float freeRatio;

                    // A drive reporting zero free space is shown as fully used (ratio 1), without
                    // dividing.
                    if (freeSpace == 0)
                    {
                        freeRatio = 1;
                    }
                    else
                    {
                        // freeRatio is really the used share: 500 total and 100 free gives 1 - 0.2
                        // = 0.8, shown as 80.
                        freeRatio = 1 - (freeSpace / totalSize);
                    }

                    // The int cast truncates, so 0.857 becomes 85; 90 and 85 sit where
                    // AddDbVarStatus passes its error and warning percentages.
                    Col1List.Add(new HealthStatus(new HealthStatusModel(row.ItemArray[0].ToString(),
                    new HealthGaugeModel((int)(freeRatio * 100), 90, 85))));
                }
            }
            catch (DbException)
            {
            }
        }

        private void CpuWorkerThread(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Processor time is a rate counter, so the first NextValue has no earlier sample
                // and reads 0. The second read, two seconds later, gives the average over that
                // interval.
                PerformanceCounter pcProcessor = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                float f = pcProcessor.NextValue();
                System.Threading.Thread.Sleep(2000);
                f = pcProcessor.NextValue();
                _CpuPercent = Convert.ToInt32(f);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends the CPU gauge once DoWork ends, whether or not sampling succeeded;
        /// BackgroundWorker raises this on the context captured by RunWorkerAsync.
        /// </summary>
        private void CpuWorkerThreadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Col0List.Add(new HealthStatus(new HealthStatusModel("CPU",
                        new HealthGaugeModel(Convert.ToInt32(_CpuPercent), 95, 90))));
            OnPropertyChanged("Col0List");
        }
    }
}
