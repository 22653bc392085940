using System;
using System.Windows.Forms;
using System.IO;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Wraps FolderBrowserDialog and remembers the last chosen folder for the whole process.
    /// </summary>
    public class SdFolderBrowserDialog
    {
        /// <summary>
        /// Shared by every call; set only when the user confirms with OK.
        /// </summary>
        private static string MostRecentFolder = null;
        
        public static string ShowDialog()
        {
            return ShowDialog(string.Empty);
        }

        /// <summary>
        /// An explicit initial_path wins over the remembered folder. If the path does not exist,
        /// its nearest existing parent is used instead.
        /// </summary>
        public static string ShowDialog(string description, string initial_path = null)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (!string.IsNullOrEmpty(description))
            {
                folderBrowserDialog.Description = description;
            }
            if (!string.IsNullOrEmpty(initial_path))
            {
                folderBrowserDialog.SelectedPath = GetDeepestExistingDirectory(initial_path);
            }
            else
            {
                folderBrowserDialog.SelectedPath = MostRecentFolder;
            }

            // The tree is rooted at the desktop so any drive can be reached.
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                MostRecentFolder = folderBrowserDialog.SelectedPath;
                return folderBrowserDialog.SelectedPath;
            }

            // Cancel returns an empty string, never null, and leaves the remembered folder as it
            // was.
            return string.Empty;
        }

        /// <summary>
        /// Get the path of the first existing directory, starting with the full path of the provided directory,
        /// and going up to its containing folder, until an existing directory is found.
        /// </summary>
        /// <param name="path">The full path.</param>
        /// <returns>Return the first existing parent directory of the provided directory or null if none was found.</returns>
        private static string GetDeepestExistingDirectory(string path)
        {
            // Walks upward one level per pass, for example C:\a\b\c, then C:\a\b, then C:\a. The
            // loop ends when GetDirectoryName returns null above a root.
            while (!string.IsNullOrEmpty(path))
            {
                if (Directory.Exists(path))
                {
                    return path;
                }

                path = Path.GetDirectoryName(path);
            }

            return null;
        }
    }
}
