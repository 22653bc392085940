/*
 * Keeps one process-wide registry of Db objects keyed by each Db's GUID string. Db fills it on
 * Open, empties it on Dispose, and scans it in ForceClose and NumberOfMultipleOpens.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
    internal class OpenConnections
    {
        internal Dictionary<string, Db> DbList { get; private set; }

        static readonly OpenConnections _Instance = new OpenConnections();

        private OpenConnections()
        {
            DbList = new Dictionary<string, Db>();
        }

        internal static OpenConnections Instance
        {
            get
            {
                return _Instance;
            }
        }

        internal void Remove(string guid)
        {
            try
            {
                DbList.Remove(guid);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// A second Add with the same key is swallowed, leaving the first Db registered.
        /// </summary>
        internal void Add(Db db, string guid)
        {
            try
            {
                DbList.Add(guid, db);
            }
            catch (Exception)
            {
            }
        }
    }
}
