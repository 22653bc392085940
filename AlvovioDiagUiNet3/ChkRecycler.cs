/*
 * Finds the immediate subdirectories of a folder that look nearly empty. CollectDirs first
 * enumerates the folder with DirFound registered, which seeds a per-call dictionary with each
 * subdirectory at a tally of 0. It then enumerates each subdirectory with FileFound, which adds
 * that subdirectory's files to the same dictionary. A subdirectory is returned when its final
 * tally stays below 6.
 */
using System;
using System.Collections.Generic;
using Framework.Runtime.WinApi;
using static Alvovio.Diag.Framework.WinApi.FileSystem;

using File = System.IO.File;

namespace Alvovio.Diag.Ui.Net3
{
    public class ChkRecycler : FileSystem
    {
        const Int32 MaxFileInDirCount = 10;
        /// <summary>
        /// Maps a directory path to its running file tally; it is rebuilt by each CollectDirs call
        /// and shared by both callbacks.
        /// </summary>
        Dictionary<String, Int32> _RecycleDirList;

        private Boolean DirFound(String path, WIN32_FIND_DATA fileInfo)
        {
            String fullPath = System.IO.Path.Combine(path, fileInfo.cFileName);
            if (!_RecycleDirList.ContainsKey(fullPath))
                _RecycleDirList.Add(fullPath, 0);
            return true;
        }

        private Boolean FileFound(String path, WIN32_FIND_DATA fileInfo)
        {
            Boolean ret = true;

            if (!_RecycleDirList.ContainsKey(path))
                _RecycleDirList.Add(path, 0);

            Int32 fileCount;
            if (_RecycleDirList.TryGetValue(path, out fileCount))
            {
                // The post-increment compares the tally before this file, so a tally already above
                // 10 makes the callback return false. A file named info or info2 also returns
                // false and adds 10; finding it as the first file gives 0+1+10 = 11, which keeps
                // the directory out of the result.
                if (fileCount++ > MaxFileInDirCount)
                    ret = false;
                else if (fileInfo.cFileName.Equals("info2", StringComparison.OrdinalIgnoreCase) ||
                    fileInfo.cFileName.Equals("info", StringComparison.OrdinalIgnoreCase))
                {
                    ret = false;
                    fileCount += MaxFileInDirCount;
                }

                _RecycleDirList[path] = fileCount;
            }

            return ret; ;
        }

        public List<String> CollectDirs(String path)
        {
            List<String> dirs = new List<String>();

            _RecycleDirList = new Dictionary<string, Int32>();

            this.Dir = DirFound;
            this.Enumerate(path, searchsubdirs: false);
            this.Dir = null;

            this.File = FileFound;
            List<String> keys = new List<string>();
            // The keys are copied first because FileFound writes to the dictionary during the
            // loop, and that would invalidate an enumerator over Keys.
            keys.AddRange(_RecycleDirList.Keys);
            foreach (String dir in keys)
            {
                this.Enumerate(dir, searchsubdirs: false);

                if (_RecycleDirList[dir] < 6)
                {
                    dirs.Add(dir);
                }
            }

            return dirs;
        }
    }
}
