/*
 * Describes one directory entry of a script. Path is expanded to a set of paths, and each is
 * collected either as entries (CollectDir) or as statistics (CollectStats). Both use a
 * FileInfoCollector owned by the calling command. CollectType sets how deep the collection goes,
 * and after each path CollectDir writes every configured view for that path.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    public class ScDir
    {
        private string dirPath;

        public string Path
        {
            // The getter is private, so Path can be set from script but read only inside this
            // class.
            private get { return this.dirPath; }
            set { this.dirPath = value; }
        }
        /// <summary>
        /// Replaced by each CollectDir or CollectStats call; null when expansion produced nothing.
        /// </summary>
        public List<string> ExpandedPaths { get; private set; }
        public CollectType Collect { get; set; }
        public Expand.By ExpandBy { get; set; }
        public bool IsErrorIfNotPresent { get; set; }
        public SystemView SystemView { get; set; }
        public List<ViewDirectory> Views { get; set; }

        public ScDir()
        {
            this.Views = new List<ViewDirectory>();
        }

        internal void CollectDir(FileInfoCollector collector, Collector scriptCmd)
        {
            this.ExpandedPaths = Expand.ValueSet(scriptCmd.Db, this.ExpandBy, this.Path, 
                    scriptCmd.RowId, new ObjectName(this));
            // A null expansion collects nothing and writes no views.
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
                    // The same view objects serve every path: DirPath is overwritten before each
                    // write, so after the loop it holds the last path.
                    foreach (ViewDirectory view in this.Views)
                    {
                        view.DirPath = currExpandedPath;
                        view.Write(scriptCmd.Db);
                    }
                }
            }
        }

        internal void CollectStats(FileInfoCollector collector, Collector scriptCmd)
        {
            this.ExpandedPaths = Expand.ValueSet(scriptCmd.Db, this.ExpandBy, this.Path,
                    scriptCmd.RowId, new ObjectName(this));
            if (this.ExpandedPaths != null)
            {
                foreach (string currExpandedPath in this.ExpandedPaths)
                {
                    // The last argument requests subdirectories only for SubDirs; DirOnly and
                    // DirFiles both give non-recursive statistics.
                    collector.CollectDirectoryStats(currExpandedPath,
                        this.SystemView, this.Collect == CollectType.SubDirs);
                }
            }
        }

        /// <summary>
        /// Recursive has the same value as SubDirs, so either name selects the tree collection.
        /// </summary>
        public enum CollectType { DirOnly, DirFiles, SubDirs, Recursive = SubDirs }
    }
}
