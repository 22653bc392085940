/*
 * Holds the Backup Exec extra-log options for the dialog. When the view loads, it fills an
 * observable list with nine fixed options and ticks the first. That first option is a plain BEDiag
 * option; the rest are warning options with minute estimates. The view ticks items one at a time
 * or all at once through CheckAll. Save writes every option and its ticked state to the database
 * as a script file entry.
 */
using System.Diagnostics;
using Alvovio.Diag.Ui;
using System.Collections.ObjectModel;
using Alvovio.Diag.Ui.Net3;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;


namespace Alvovio.Diag.Products
{
    /// <summary>
    /// BE Additional Options view model.
    /// </summary>
    public class GatherLogsDlgViewModel : UserControlViewModel<GatherLogsDlgUi3>
    {
        /// <summary>
        /// Only the Loaded handler fills this, so it stays empty until the view has loaded.
        /// </summary>
        public ObservableCollection<BeOption> OptionList { get; set; }

        public GatherLogsDlgViewModel(GatherLogsDlgUi3 _GatherLogsDlgUi3)
            : base(_GatherLogsDlgUi3)
        {
            OptionList = new ObservableCollection<BeOption>();
            Loaded += GatherLogsDlgViewModel_Loaded;
        }

        void GatherLogsDlgViewModel_Loaded(object sender, object eventArgs)
        {
            CreateOptions();
            // Index 0 is the BEDiag entry that CreateOptions adds first, so BEDiag starts ticked.
            OptionList[0].IsChecked = true;
        }

        private void CreateOptions()
        {
            OptionList.Add(new BeOption(BeOption.OptionType.BEDiag, "Generate BEDiag dump",
                "Alvovio.Diag.Products.Scripts.BEDIAG_Collection.xaml", "AlvovioDiagProducts.dll"));
            // The last number is the minute estimate in the warning. With Both the message names
            // these minutes and the larger report; with Time, as for the two directory listings
            // below, it names only the minutes.
            OptionList.Add(new BeOptionWarn(BeOption.OptionType.DebugLog, "Debug Logs",
                "Alvovio.Diag.Products.Scripts.DebugLogs.xaml", "AlvovioDiagProducts.dll",
                BeOptionWarn.WarnType.Both, 5));
            OptionList.Add(new BeOptionWarn(BeOption.OptionType.JobLog, "Job Logs",
               "Alvovio.Diag.Products.Scripts.JobLogs.xaml", "AlvovioDiagProducts.dll",
               BeOptionWarn.WarnType.Both, 5));
            OptionList.Add(new BeOptionWarn(BeOption.OptionType.IDR, "Intelligent Disaster Recovery (IDR) Logs and Files",
               "Alvovio.Diag.Products.Scripts.IDR_Files.xaml", "AlvovioDiagProducts.dll",
               BeOptionWarn.WarnType.Both, 10));
            OptionList.Add(new BeOptionWarn(BeOption.OptionType.CrashDump_Be, "Backup Exec Crash Dumps",
               "Alvovio.Diag.Products.Scripts.BECrashDumps.xaml", "AlvovioDiagProducts.dll",
                BeOptionWarn.WarnType.Both, 2));
            // This is the only option whose ResourceFile differs from the rest.
            OptionList.Add(new BeOptionWarn(BeOption.OptionType.CrashDump_Win, "Windows Crash Dumps",
              "Alvovio.Diag.Products.Scripts.CrashDumps.xaml", "AlvovioDiag.dll",
               BeOptionWarn.WarnType.Both, 10));
            OptionList.Add(new BeOptionWarn(BeOption.OptionType.Dir_B2D, "Backup-To-Disk Folder Directory Listing",
                "Alvovio.Diag.Products.Scripts.EnumB2D.xaml", "AlvovioDiagProducts.dll",
                BeOptionWarn.WarnType.Time, 120));
            OptionList.Add(new BeOptionWarn(BeOption.OptionType.PDDE_logs, "Deduplication Logs",
                "Alvovio.Diag.Products.Scripts.DeduplicationLogs.xaml", "AlvovioDiagProducts.dll",
                BeOptionWarn.WarnType.Both, 1200));
            OptionList.Add(new BeOptionWarn(BeOption.OptionType.Dir_PDDE, "Deduplication Directory Listing",
                "Alvovio.Diag.Products.Scripts.EnumDeDupFolder.xaml", "AlvovioDiagProducts.dll",
                BeOptionWarn.WarnType.Time, 120));
            // Raises a change notification for the whole OptionList property after the nine items
            // are added.
            OnPropertyChanged("OptionList");
        }

        public void OptionIsChecked(BeOption beOption)
        {
        }

        /// <summary>
        /// Stops at the first ticked option; an empty list gives false.
        /// </summary>
        public bool AreAnyChecked()
        {
            bool bRet = false;

            foreach (BeOption bopt in OptionList)
            {
                if (bopt.IsChecked)
                {
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }

        /// <summary>
        /// isChecked must hold a value, because reading .Value on a null bool? throws
        /// InvalidOperationException.
        /// </summary>
        public void CheckAll(bool? isChecked)
        {
            foreach (BeOption bopt in OptionList)
            {
                bopt.IsChecked = isChecked.Value;
            }
        }

        /// <summary>
        /// Save the IsChecked into database.
        /// </summary>
        public void Save()
        {
            // The database handle is disposed when the loop ends, after every option has been
            // written.
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                // Unticked options are written too, with false, so every option gets a stored
                // entry.
                foreach (var vm in OptionList)
                {
                    // The ticked state travels in the last argument; level -1 runs the ticked ones
                    // in the script engine's pass after the reboot pass.
                    new ScriptFile(vm.ResourceFile, vm.ResourceName, -1, vm.Text, 0, vm.IsChecked).Write(db);
                }
            }
        }

    }
}
