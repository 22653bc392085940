using System.Data;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// A file described by values given to it, not read from the database: the items of a
    /// removal scan show their files through it.
    /// </summary>
    public class FileInfoTester : FileInfo
    {
        private string _NativePath;

        public FileInfoTester()
        {
        }

        public override string NativePath
        {
            get { return _NativePath; }
        }

        public string NativePathSet
        {
            set
            {
                _NativePath = value;
                Name = string.IsNullOrEmpty(value) ? value : System.IO.Path.GetFileName(value);
            }
        }

        public string SHA256Set
        {
            set { SHA256 = value; }
        }

        public string MD5Set
        {
            set { MD5 = value; }
        }

        public SigStatusType SigStatusSet
        {
            set { SigStatus = value; }
        }

        /// <summary>
        /// The version resource of the file; the other version fields stay empty.
        /// </summary>
        public void VersionSet(string companyName, string productName, string version)
        {
            // FileVersion is built from a row laid out like FileVersion.columns: file id,
            // version, product version, product name, company name, description, comments.
            DataTable table = new DataTable();
            for (int i = 0; i < 7; i++)
            {
                table.Columns.Add();
            }
            DataRow row = table.NewRow();
            row.ItemArray = new object[] { UID, version, string.Empty, productName, companyName, string.Empty, string.Empty };
            Version = new FileVersion(row, 0);
        }
    }
}
