/*
 * Shows the processes recorded by load point analysis as a flat list. The control creates
 * LpaProcessVM, which runs one joined query over process, file, version, reputation and directory
 * tables when an application is running. Each resulting row becomes an LpaProcessItem for binding.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using Framework;

    /// <summary>
    /// Interaction logic for LpaProcess.xaml
    /// </summary>
    public partial class LpaProcess : UserControl {
        public LpaProcess() {
            InitializeComponent();
            DataContext = new LpaProcessVM(this);
        }
    }

    /// <summary>
    /// One display row whose values are strings taken as-is from the query, except Rep, which is
    /// translated.
    /// </summary>
    public class LpaProcessItem {
        public string Process { get; set; }
        public string Rep { get; set; }
        public string Product { get; set; }
        public string Company { get; set; }
        public string Path { get; set; }

        public LpaProcessItem(string process, string rep, string product,string company, string path) {
            Process = process;
            Rep = rep;
            Product = product;
            Company = company;
            Path = path;
        }
    }

    public class LpaProcessVM : UserControlViewModel<LpaProcess> {
        public List<LpaProcessItem> LpaProcessList { get; set; }

        internal LpaProcessVM(LpaProcess lpaProcess): base(lpaProcess) {
            // Created before the App.Current check so bindings see an empty list, not null, when
            // no application is present.
            LpaProcessList = new List<LpaProcessItem>();
            if (App.Current != null) {
                CreateGrid();
            }
        }

        private void CreateGrid() {
            using (DbLang dbLang = Framework.App.Current.Sdb.OpenDbLang()) {
                // Left joins keep processes whose file lacks version, reputation or directory
                // data, and such columns come back as empty strings. Rows are sorted
                // case-insensitively by name, then by bit.
                System.Data.DataTable dataTable = Sql.ExecuteRows(dbLang, "select ProcessTbl.ProcessName_LTH, Bit_LTH, SmrRepTbl.Rep_LTHD, FsFileVersion.ProductName_LTH, FsFileVersion.CompanyName_LTH, FsDirectories.Path_LTH from ProcessTbl left join FsFiles on FsFiles.UID = ProcessTbl.FileIdFK left join FsFileVersion on FsFileVersion.FileUIDFk = FsFiles.UID left join SmrRepTbl on SmrRepTbl.FileIdFK = FsFiles.UID left join FsDirectories on FsDirectories.UID = FsFiles.ParentDirectory_LTH where ProcessTbl.FileIdFK NOT NULL order by lower(ProcessTbl.ProcessName_LTH) asc, ProcessTbl.Bit_LTH asc");
                foreach (System.Data.DataRow row in dataTable.Rows) {
                    // Process name and bit are combined, so "svc" and "64" give "svc *64", and the
                    // reputation text is translated with App.Current.Iso.
                    LpaProcessList.Add(new LpaProcessItem(row.ItemArray[0].ToString() + " *" + row.ItemArray[1].ToString(), dbLang.Text(row.ItemArray[2].ToString(), Framework.App.Current.Iso), row.ItemArray[3].ToString(), row.ItemArray[4].ToString(), row.ItemArray[5].ToString()));
                }
            }
        }
    }
}
