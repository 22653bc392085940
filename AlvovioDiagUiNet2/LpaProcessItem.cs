using System.ComponentModel;
using System.Windows.Forms;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2 {
  /// <summary>
  /// The LpaProcessItem class containes information about localproductaccess process.
  /// </summary>
  public class LpaProcessItem {

    /// <summary>
    /// Process.
    /// </summary>
    public string Process { get; set; }

    /// <summary>
    /// Rep field.
    /// </summary>
    public string Rep { get; set; }

    /// <summary>
    /// Product field.
    /// </summary>
    public string Product { get; set; }

    /// <summary>
    /// Company field.
    /// </summary>
    public string Company { get; set; }

    /// <summary>
    /// Path field.
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// Constructor to facilitate filling grid with db data.
    /// </summary>
    public LpaProcessItem(string process, string rep, string product, string company, string path) {
      Process = process;
      Rep = rep;
      Product = product;
      Company = company;
      Path = path;
    }

    /// <summary>
    /// Create contents of grid.
    /// </summary>
    public static BindingList<LpaProcessItem> CreateGrid() {
      // The connection stays open only while rows are read and is released even if the query
      // throws.
      using (DbLang db = App.Current.Sdb.OpenDbLang()) {
        var grid = new BindingList<LpaProcessItem>();
        // Left joins keep a process even when its file has no version, reputation or folder row;
        // those columns then come back as DBNull and become empty strings below. Sorting on
        // lower() groups names regardless of case, then by bitness.
        var dt = Sql.ExecuteRows(db, "select ProcessTbl.ProcessName_LTH, Bit_LTH, SmrRepTbl.Rep_LTHD, FsFileVersion.ProductName_LTH, FsFileVersion.CompanyName_LTH, FsDirectories.Path_LTH from ProcessTbl left join FsFiles on FsFiles.UID = ProcessTbl.FileIdFK left join FsFileVersion on FsFileVersion.FileUIDFk = FsFiles.UID left join SmrRepTbl on SmrRepTbl.FileIdFK = FsFiles.UID left join FsDirectories on FsDirectories.UID = FsFiles.ParentDirectory_LTH where ProcessTbl.FileIdFK NOT NULL order by lower(ProcessTbl.ProcessName_LTH) asc, ProcessTbl.Bit_LTH asc");

        foreach (System.Data.DataRow r in dt.Rows) {
          // Each row's columns are read by position, so this relies on the select list's order.
          // The process name is joined with its bitness after " *", so "app.exe" with bitness 64
          // shows as "app.exe *64". The reputation code is passed through db.Text with the current
          // Iso before display.
          grid.Add(new LpaProcessItem(r.ItemArray[0].ToString() + " *" + r.ItemArray[1].ToString(), db.Text(r.ItemArray[2].ToString(), App.Current.Iso), r.ItemArray[3].ToString(), r.ItemArray[4].ToString(), r.ItemArray[5].ToString()));
        }
        return grid;
      }
    }
  }
}
