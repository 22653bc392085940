using System;
using System.IO;

using Alvovio.Diag.Framework.Win;
using WinFileSystem = Alvovio.Diag.Framework.WinApi.FileSystem;

namespace Framework.Runtime.WinApi
{
    /// <summary>
    /// Walks a directory with FindFirstFile/FindNextFile and hands every entry to the Dir or File
    /// callback. A callback that returns false stops the walk of that directory.
    /// </summary>
    public class FileSystem
    {
        /// <summary>
        /// Called with the directory searched and the entry found.
        /// </summary>
        public delegate bool FoundHandler(String path, WinFileSystem.WIN32_FIND_DATA fileInfo);

        /// <summary>
        /// Called for each subdirectory; null skips them.
        /// </summary>
        public FoundHandler Dir { get; set; }

        /// <summary>
        /// Called for each file; null skips them.
        /// </summary>
        public FoundHandler File { get; set; }

        /// <summary>
        /// Enumerates the entries of path; with searchsubdirs the subdirectories the Dir callback
        /// accepts (all of them when there is none) are walked too.
        /// </summary>
        /// <returns>False when a callback stopped the walk</returns>
        public bool Enumerate(String path, bool searchsubdirs = true)
        {
            WinFileSystem.WIN32_FIND_DATA findData;
            IntPtr handle;
            if (WinFileSystem.TryFindFirstFile(Path.Combine(path, "*"), out findData, false, out handle) != (WinError)0)
            {
                return true;
            }

            bool goOn = true;
            try
            {
                do
                {
                    if (findData.cFileName == "." || findData.cFileName == "..")
                    {
                        continue;
                    }

                    if ((findData.dwFileAttributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        bool enter = true;
                        if (Dir != null)
                        {
                            enter = Dir(path, findData);
                            goOn = enter;
                        }
                        if (enter && searchsubdirs)
                        {
                            Enumerate(Path.Combine(path, findData.cFileName), true);
                        }
                    }
                    else if (File != null)
                    {
                        goOn = File(path, findData);
                    }
                }
                while (goOn && WinFileSystem.FindNextFile(handle, out findData, false));
            }
            finally
            {
                WinFileSystem.FindClose(handle);
            }
            return goOn;
        }
    }
}
