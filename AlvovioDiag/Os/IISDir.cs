using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Framework;
using System.IO;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
    /// <summary>
    /// Row for one node of the IIS directory tree; each constructor writes the row to the database
    /// immediately, so RowId is available to children.
    /// </summary>
    public class IISDir :  Tables.IISDir {

        const string RemoveRootStr = "IIS://localhost/";

        internal IISDir(Db db, long parentId, string path) {
            ParentId = parentId;
            Path = path;
            // Name is the last path segment; for a top-level key with no separator it is the whole
            // path.
            Name = System.IO.Path.GetFileName(path);
            Write(db);
        }

        /// <summary>
        /// Constructs an IISDir which represents an IIS on-disk directory
        /// </summary>
        /// <param name="db"></param>
        /// <param name="parentId">Either the current IIS directory or the parent in the case of the file directory</param>
        /// <param name="path"></param>
        /// 
        internal IISDir(IISCollector iISCollector, Db db, long parentId, string path)
            : this(db,parentId, path) {
            // Keyed in lower case so lookups ignore case; a second IISDir for the same path makes
            // Dictionary.Add throw.
            iISCollector.IISTree.Add(path.ToLower(), this);
        }

        /// <summary>
        /// Removes iis://localhost/ from the root string.  If it is for some reason short, just
        /// manufactures an IIS root
        /// </summary>
        /// <param name="adsiPath"></param>
        /// <returns></returns>
        internal static string RemoveRoot(string adsiPath) {
            // Shorter than the prefix means it cannot carry it, so a fixed root name is used
            // instead of throwing from Remove.
            if (adsiPath.Length < RemoveRootStr.Length) return "IIS";
            return adsiPath.Remove(0, RemoveRootStr.Length);
        }

        /// <summary>
        /// Returns the cached node for a path or creates it, creating any missing ancestors first
        /// so every row has a valid ParentId.
        /// </summary>
        static internal IISDir GetIISDir(IISCollector iISCollector, Db db, string path) {
            // Normalize path
            string key = path.Replace(@"\", @"/");
            IISDir dir;
            // Return fast with on from dictionary
            if (iISCollector.IISTree.TryGetValue(key.ToLower(), out dir))
                return dir;
            // Recurse to get parent.  Continue recursing until we don't have a parent
            string parentPath = System.IO.Path.GetDirectoryName(key);
            // No parent left means this is a root, stored with ParentId 0.
            if (String.IsNullOrEmpty(parentPath)) return new IISDir(iISCollector, db, 0, key);
            // The parent is resolved before this node is constructed, so its row exists and its
            // RowId is known; GetDirectoryName returns backslashes, which the recursive call
            // normalises again.
            return new IISDir(iISCollector, db, GetIISDir(iISCollector, db, parentPath).RowId, key);
        }
    }
}
