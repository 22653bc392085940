/*
 * Backs the report-saving form: it collects customer details, picks a destination folder and
 * starts the save or upload. Init fills CustInfoList and hooks Loaded, and the Loaded handler then
 * reads the remembered folder and derives the .sdbz file name from the temporary database file.
 * Save and upload both hand the source, the destination and the collected details to a
 * SavingViewModel dialog. Before that, each of them writes a newly chosen folder back as the
 * default.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Ui.Net3
{
    class SaveReportViewModel : UserControlViewModel<SaveReport>
    {
        internal bool IsSaved { get; private set; }
        public string File { get; private set; }
        /// <summary>
        /// The folder read at load time. It is compared with DestFolder to decide whether the
        /// chosen folder must be written back as the new default.
        /// </summary>
        private string DefaultDestFolder;
        private string _DestFolder;
        public string DestFolder
        {
            get { return _DestFolder; }
            set { _DestFolder = value;
                OnPropertyChanged("DestFolder");
            }
        }
        public ObservableCollection<CustInfo> CustInfoList { get; set; }
       
        internal SaveReportViewModel()
        {
            Init();
        }
        internal SaveReportViewModel(SaveReport saveReport) : base(saveReport)
        {
            Init();            
        }

        private void Init()
        {
            IsSaved = false;
            CustInfoList = new ObservableCollection<CustInfo>();
            // File and DestFolder stay null until Loaded fires, so the button methods depend on
            // the form having loaded.
            CreateCustInfoList();        
            this.Loaded += SaveReportViewModel_Loaded;
        }

        private void CreateCustInfoList()
        {            
            CustInfoList.Add(new CustInfo("Name", CustomerInfo.CustomerInfoType.EndUserName));
            CustInfoList.Add(new CustInfo("Company", CustomerInfo.CustomerInfoType.EndUserCo));
            CustInfoList.Add(new CustInfo("Case", CustomerInfo.CustomerInfoType.CaseName));
            // The integer argument makes Contact and Issue multi-line entries, 50 and 100 high;
            // the first three entries stay single-line.
            CustInfoList.Add(new CustInfo("Contact", CustomerInfo.CustomerInfoType.Contact, 50));
            CustInfoList.Add(new CustInfo("Issue", CustomerInfo.CustomerInfoType.SystemProblem, 100));        
        }       

        void SaveReportViewModel_Loaded(object sender, object eventArgs)
        {
            // Both fields get the same stored folder, so they can only differ after the user
            // browses elsewhere.
            DestFolder = DefaultDestFolder = BrileRo.DefaultSaveFolder;
            // For example, a temporary file named report.tmp gives File = "report.sdbz"; only the
            // base name is kept, not its folder.
            File = Path.GetFileNameWithoutExtension(App.Current.Sdb.FileNameInTemp) + ".sdbz" ;
            OnPropertyChanged("File");
            OnPropertyChanged("CustInfoList");
        }


        internal void ButtonSaveClicked()
        {
            IsSaved = true;
            if (DestFolder != DefaultDestFolder)
            {
                BrileRo.DefaultSaveFolder = DestFolder;
            }
            // The dialog is shown with the temporary file as the source and the chosen folder
            // combined with File as the destination.
            new SavingViewModel()
            {
                SourceFile = App.Current.Sdb.FileNameInTemp,
                DestFile = Path.Combine(DestFolder, File),
                CustomerInfo = GetCustInfo()
            }.ShowDialog();           
        }

        internal void ButtonUploadClicked()
        {
            // Nothing happens unless the user answers Yes. After that the steps match
            // ButtonSaveClicked, apart from Upload being set.
            if (LtMessageBox.Show("NotifyFileUpload_LT", "SymHelp_LT", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                IsSaved = true;
                if (DestFolder != DefaultDestFolder)
                {
                    BrileRo.DefaultSaveFolder = DestFolder;
                }
                new SavingViewModel()
                {
                    SourceFile = App.Current.Sdb.FileNameInTemp,
                    DestFile = Path.Combine(DestFolder, File),
                    CustomerInfo = GetCustInfo(),
                    Upload = true

                }.ShowDialog();
            }
        }

        internal void ButtonBrowseClicked()
        {
            var dialog_result = SdFolderBrowserDialog.ShowDialog(null, DestFolder);

            if (!string.IsNullOrEmpty(dialog_result))
            {             
                DestFolder = dialog_result;
            }
        }

        internal void ButtonOpenFileLocationClicked()
        {
            // The folder's existence is checked first, so a missing folder gets its own message
            // rather than a failed launch. A launch that returns false gets the other message.
            if (Directory.Exists(DestFolder))
            {
                if (!Framework.WinApi.Process.LaunchNonElevated(DestFolder))
                {
                    System.Windows.MessageBox.Show("Unable to open folder:\n" + DestFolder);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Folder does not exist:\n" + DestFolder);
            }
        }

        /// <summary>
        /// Maps each entry's text onto the matching CustomerInfo property by its Type. A type not
        /// listed here is skipped, and if two entries share a type, the later one wins.
        /// </summary>
        private CustomerInfo GetCustInfo()
        {
            var result = new CustomerInfo();

            foreach (var item in CustInfoList)
            {
                if (item.Type == CustomerInfo.CustomerInfoType.EndUserName)
                {
                    result.Name = item.Value;
                }
                else if (item.Type == CustomerInfo.CustomerInfoType.EndUserCo)
                {
                    result.Company = item.Value;
                }
                else if (item.Type == CustomerInfo.CustomerInfoType.CaseName)
                {
                    result.Case = item.Value;
                }
                else if (item.Type == CustomerInfo.CustomerInfoType.Contact)
                {
                    result.Contact = item.Value;
                }
                else if (item.Type == CustomerInfo.CustomerInfoType.SystemProblem)
                {
                    result.Issue = item.Value;
                }
            }
            IsSaved = true;
            return result;
        }
    }
}
