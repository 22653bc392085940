/*
 * Describes one directory entry whose Path is expanded to a set of paths. For each path the
 * entries chosen by CollectType are gathered through the caller's FileInfoCollector, and the
 * directory's permissions are collected after them. Unlike ScDir it has no views and no statistics
 * mode.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    public class ScDirPermission
    {
        private string dirPath;

        public string Path
        {
            private get { return this.dirPath; }
            set { this.dirPath = value; }
        }
        public List<string> ExpandedPaths { get; private set; }
        public CollectType Collect { get; set; }
        public Expand.By ExpandBy { get; set; }
        public bool IsErrorIfNotPresent { get; set; }
        public SystemView SystemView { get; set; }

        internal void CollectDir(FileInfoCollector collector, Collector scriptCmd)
        {
            this.ExpandedPaths = Expand.ValueSet(scriptCmd.Db, this.ExpandBy, this.Path, scriptCmd.RowId, new ObjectName(this));
            // A null expansion collects neither entries nor permissions.
            if (this.ExpandedPaths != null)
            {
                foreach (string currExpandedPath in this.ExpandedPaths)
                {
                    switch (this.Collect)
                    {
                        case CollectType.DirOnly:
                            collector.CollectDirectoryInfo(currExpandedPath, this.SystemView);
                            break;
                        case CollectType.DirFiles:
                            collector.CollectAllFilesInDirectory(currExpandedPath, this.SystemView);
                            break;
                        case CollectType.SubDirs:
                            collector.CollectDirectoryTree(currExpandedPath, this.SystemView);
                            break;
                    }
                    // Runs after the switch for every expanded path, whatever CollectType is set.
                    collector.CollectDirectoryPermissions(currExpandedPath, this.SystemView);
                }
            }
        }

        /// <summary>
        /// Unlike ScDir.CollectType, this has no Recursive alias.
        /// </summary>
        public enum CollectType { DirOnly, DirFiles, SubDirs }
    }
}
