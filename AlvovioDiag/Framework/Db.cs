using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// A Database implemented with SqLite.  Database objects are Disposable.
    /// </summary>
    public class Db : CommonDb, IDisposable
    {
        /// <summary>
        /// Special SQLite data source for a database held in memory. File.Exists is false for it,
        /// so IsFileCheckedOnOpen must be cleared before opening it.
        /// </summary>
        public const string InMemory = ":memory:";

        /// <summary>
        /// True for instances made by CopyFrom. Such an instance shares another instance's
        /// connection and leaves closing and registry removal to that owner.
        /// </summary>
        private bool _IsUsingConnection;
        /// <summary>
        /// Key for this instance in OpenConnections, unique per instance.
        /// </summary>
        private string _Guid;

        private string _DbFileName = null;

        /// <summary>
        /// File name for database.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// If set then an exception will be thrown on open if the file isn't present.
        /// </summary>
        public bool IsFileCheckedOnOpen { private get; set; }

        /// <summary>
        /// Generic Database Object.
        /// </summary>
        public Db() : base(DBType.SQLite)
        {
            IsFileCheckedOnOpen = true;
            _Guid = SdGuid.Guid();
        }

        /// <summary>
        /// Generic Database Object.
        /// </summary>
        public Db(ObjectName source) : base(DBType.SQLite, source)
        {
            IsFileCheckedOnOpen = true;
            _Guid = SdGuid.Guid();
        }

        /// <summary>
        /// Initializer and opens database file.
        /// </summary>
        /// <param name="fileName">Database file name.</param>
        /// <param name="source">Source from parent object.</param>
        /// <param name="read_only">Open only as read only.</param>
        public Db(string fileName, ObjectName source, bool read_only = false) : this(source)
        {
            // Throws from the constructor when the file is missing or cannot be opened.
            Open(fileName, read_only);
        }

        /// <summary>
        /// Forces close of any connection that is using the database file.
        /// Optionally writes a list of Sources that the database interaction 
        /// may be corrupt in the DbOpenAtCloseTable.
        /// </summary>
        /// <param name="fileName">Database file name.</param>
        /// <param name="isWriteToDb">Write Sources to a database of the open connections.</param>
        /// <returns>A list of all sources that had connections to the database.</returns>
        public static List<string> ForceClose(string fileName, bool isWriteToDb = false)
        {
            // Matches are collected first because Close removes entries from DbList, which cannot
            // change while it is being enumerated.
            List<Db> list = new List<Db>();
            List<string> openSources = new List<string>();
            foreach (KeyValuePair<string, Db> kp in OpenConnections.Instance.DbList)
            {
                var db1 = kp.Value;
                if (db1.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                {
                    list.Add(db1);
                }
            }
            foreach (Db db in list)
            {
                // Sources are recorded only when isWriteToDb is true. Otherwise the returned list
                // is empty.
                if (isWriteToDb)
                {
                    openSources.Add(db.Source.Name);
                    //rollback any pending transactions that haven't been committed
                    try
                    {
                        // Rolling back first keeps the insert below out of any open transaction.
                        // Errors are ignored, such as when no transaction is open.
                        db.ExecuteNonScalar("ROLLBACK TRANSACTION", false, 0);
                    }
                    catch (Exception)
                    {
                    }
                    // DbOpenAtCloseTbl must exist in that database. A failed insert is ignored.
                    string sql = String.Format("Insert into DbOpenAtCloseTbl (Source,UsingAnotherConnection) VALUES ('{0}','{1}')",
                        EscapeSqlLiteral(db.Source.Name), db._IsUsingConnection.ToString());
                    try
                    {
                        db.ExecuteNonScalar(sql, false, 0);
                    }
                    catch (Exception)
                    {
                    }
                }

                db.Close();
            }
            return openSources;
        }

        /// <summary>
        /// Number of Database objects that are open.
        /// </summary>
        /// <param name="fileName">Database file name.</param>
        public static int NumberOfMultipleOpens(string fileName)
        {
            // Counts registered instances for the file, ignoring case. Instances made by CopyFrom
            // are never registered.
            int cnt = 0;
            foreach (KeyValuePair<string, Db> kp in OpenConnections.Instance.DbList)
            {
                var db1 = kp.Value;
                if (db1.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                {
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Dispose closes and disposes of the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose itself.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // After the first call, further calls do nothing.
            if (!_IsDisposed)
            {
                // A CopyFrom instance leaves the shared connection open and has no registry entry
                // to remove.
                if (!_IsUsingConnection)
                {
                    base.Close();
                    OpenConnections.Instance.Remove(_Guid);
                }
            }
            _IsDisposed = true;
        }
        private bool _IsDisposed;


        /// <summary>
        /// Destructor
        /// </summary>
        ~Db()
        {
            Dispose(false);
        }
        public void Open(String fileName, bool read_only = false)
        {
            FileName = fileName;
            Open(read_only);
        }

        /// <summary>
        /// Open a sqlite database file.
        /// </summary>
        public override void Open(bool read_only = false)
        {
            try
            {
                // A missing file is reported here, before SQLite would create a new empty one.
                if (IsFileCheckedOnOpen)
                {
                    if (!(File.Exists(FileName)))
                    {
                        String str = "Error File not present: " + FileName;
                        DebugLog.Current.Write("Db.Open", DebugLog.EntryType.Critical, str);
                        throw new DbException(str);
                    }
                }

                this.DataSource = FileName;               
     
                base.Open(read_only);

                // Registered only after a successful open. A second open of the same instance
                // keeps the first entry.
                OpenConnections.Instance.Add(this, _Guid);
                _DbFileName = Path.GetFileName(FileName);
            }
            catch (SQLiteException sqle)
            {
                DebugLog.Current.Write("Db.Open", DebugLog.EntryType.Error,
                    String.Format("File: {0}, SQLiteException: {1}",
                    FileName, sqle.ToString()));
                // base.Open rethrows the SQLiteException to this handler. Close disposes this
                // instance, which marks it disposed and removes its registry entry.
                Close();
                throw new DbException(FileName, sqle);
            }
        }

        /// <summary>
        /// Closes the Database and releases sqlite resources.
        /// </summary>
        public static void Close(Db db)
        {
            if (db != null)
            {
                db.Dispose();
            }
        }

        /// <summary>
        /// Closes the Database and releases sqlite resources.
        /// </summary>
        public new void Close()
        {
            // Hides CommonDb.Close. A call through a CommonDb reference skips Dispose and leaves
            // the registry entry in place.
            Dispose();
        }

        internal void CopyFrom(Db db)
        {
            // Set before anything else so that Dispose on this copy never closes the shared
            // connection.
            _IsUsingConnection = true;
            _DbFileName = db._DbFileName;
            FileName = db.FileName;
            IsFileCheckedOnOpen = db.IsFileCheckedOnOpen;
            base.CopyFrom(db, DBType.SQLite);
        }
    }
}
