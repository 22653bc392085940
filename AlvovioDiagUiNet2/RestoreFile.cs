using System.IO;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// A saved removal of Power Eraser (its undo information), named
    /// remediate_&lt;date&gt;_&lt;time&gt;_r&lt;count&gt;.dat when it was saved.
    /// </summary>
    public class RestoreFile
    {
        public string FileName { get; private set; }
        public string Title { get; private set; }

        public RestoreFile(string fileName)
        {
            FileName = fileName;
            Title = GetTitle(fileName);
        }

        /// <summary>
        /// "remediate_3_4_2024_10_05_AM_r2" reads "3/4/2024 10:05 AM  Removed: 2"; a name in
        /// another form is shown as it is.
        /// </summary>
        static string GetTitle(string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string[] parts = name.Split('_');
            if (parts.Length < 8 || !parts[7].StartsWith("r"))
            {
                return name;
            }
            return string.Format("{0}/{1}/{2} {3}:{4} {5}  Removed: {6}",
                parts[1], parts[2], parts[3], parts[4], parts[5], parts[6], parts[7].Substring(1));
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
