using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.XPath;
using System.IO;

namespace Alvovio.Diag.Framework
{
    public class CreateDb
    {
        private string _DatabaseDefinitionFile;
        private string _DatabaseFile;
        private Status _Status;
        private Db _Db;
        private List<String> _IndexList = new List<String>();

        public enum Status
        {
            Ok,
            Error
        }
        public string DebugLogFile { private get; set; }

        public bool IsDataAvailable { private get; set; }

        /// <summary>
        /// Constructor takes the database object that already has name attribute and file location attribute. This
        /// attributes are not part of this constructor. This is supposed to be used to inject values for testing 
        /// purpose  
        /// 
        /// </summary>
        /// <param name="db"></param>
        public CreateDb(Db db)
        {
            _Db = db;
        }

       public CreateDb(string databaseDefinitionFile)
        {
            _DatabaseDefinitionFile = databaseDefinitionFile;
            // When passed a real file, we name the outout db same as the input.
            _Db = new Db(new ObjectName(this));
            string DatabaseDir = Path.GetDirectoryName(databaseDefinitionFile);
            string DatabaseFile = Path.GetFileNameWithoutExtension(databaseDefinitionFile) + ".SdDb";
            _DatabaseFile = Path.Combine(DatabaseDir, DatabaseFile);
        }

        /// <summary>
        /// Constructor that takes the database file name also, allowing to override the default
        /// </summary>
        /// <param name="databaseDefinitionFile"></param>
        /// <param name="databaseFile"></param>
       public CreateDb(string databaseDefinitionFile, string databaseFile)
            : this(databaseDefinitionFile)
        {
            _DatabaseFile = databaseFile;
        }

        /// <summary>
        /// This creates the database.
        /// </summary>
        public Status New()
        {
            // The existing file is always deleted first, so every run builds the database from
            // scratch.
            OpenDb();

            // Tables, indexes, views and data all go into one transaction. A failed commit or
            // ANALYZE sets _Status to Error.
            Sql.TransactionBegin(_Db);

            RefelectOverDb();

            // Indexes can only be created after RefelectOverDb, because building the tables is
            // what fills _IndexList. An error here is not caught, so it escapes New and the
            // database is never closed.
            CreateIndexes();

            if (IsDataAvailable)
            {
                InsertData();
            }
            try
            {
                Sql.TransactionEnd(_Db);
                Sql.ExecuteNonScalar(_Db, "ANALYZE");
            }
            catch (DbException)
            {
                _Status = Status.Error;
            }
            if (_Db != null)
            {
                _Db.Close();
            }
            return _Status;
        }
        

        /// <summary>
        /// Opens a database for write. If one exists, it is deleted first
        /// </summary>
        private void OpenDb()
        {
            if (File.Exists(_DatabaseFile))
            {
                File.Delete(_DatabaseFile);
            }
            _Db.IsFileCheckedOnOpen = false; // We don't support repairing databases, because our databases are stateless
            _Db.Open(_DatabaseFile, false);
        }

        /// <summary>
        /// Reflets over the assembly, gets all the plugins, views and all the objects defined in the database definition file
        /// Creates the database objects and the views using the plugin datatable or file.
        /// </summary>
        private void RefelectOverDb()
        {
            try
            {
                // Any load or type error stops reflection, sets _Status to Error and leaves only the tables
                // already created. All tables are created before any view, so views can refer to
                // every table.
                Assembly Assembly = Assembly.LoadFrom(_DatabaseDefinitionFile);
                Type[] Types = Assembly.GetTypes();
                if (Assembly != null)
                {
                    foreach (Type Type in Types)
                    {
                        if (typeof(Table).IsAssignableFrom(Type) && !Type.IsAbstract)
                        {
                            TableCreate(Activator.CreateInstance(Type) as Table);
                        }
                    }
                    foreach (Type Type in Types)
                    {
                        if (typeof(IDbView).IsAssignableFrom(Type) && !Type.IsAbstract)
                        {
                            CreateView(Activator.CreateInstance(Type) as IDbView);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Something broke. Report it through the status.
                _Status = Status.Error;
            }
        }

        /// <summary>
        /// This function will deduce the table name from the table declarefix mentioned 
        /// in the id and attribute
        /// </summary>
        /// <param name="table"></param>
        public void TableCreate(Table table)
        {
            // A table that already exists is skipped, and its indexes are not queued again.
            if (!_Db.IsValidTable(GetTableName(table.ToString())))
            {
                List<String> indexList;
                string tableSql = CreateTable.Sql(table, out indexList);
                _IndexList.AddRange(indexList);
                try
                {
                    Sql.ExecuteNonScalar(_Db, tableSql);
                }
                catch (DbException ex)
                {
                    _Status = Status.Error;
                    MessageBox.Show(string.Format("CreateTable {0}, SQL: {1},  Error: DbException: {2}", GetTableName(table.ToString()), tableSql, ex.ToString()));
                }
                catch (InvalidOperationException ex)
                {
                    _Status = Status.Error;
                    MessageBox.Show(string.Format("CreateTable {0} Error: InvalidOperationException: {1}", GetTableName(table.ToString()), ex.ToString()));
                }
                catch (StackOverflowException ex)
                {
                    _Status = Status.Error;
                    MessageBox.Show(string.Format("CreateTable {0} Error: StackOverflowException: {1}", GetTableName(table.ToString()), ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Helper function to create the required table indexes as specified in the plugin
        /// </summary>
        private void CreateIndexes()
        {
            foreach (string index in _IndexList)
            {
                Sql.ExecuteNonScalar(_Db, index);
            }
        }

        /// <summary>
        /// Create a view (Sql operation) as specified in the plugin
        /// </summary>
        private void CreateView(IDbView plugin)
        {
            try
            {
                Sql.ExecuteNonScalar(_Db, plugin.ViewSql);
            }
            catch (DbException ex)
            {
                _Status = Status.Error;
                MessageBox.Show(string.Format("CreateView {0} Error: DbException: {1}", plugin.ToString(), ex.ToString()));
            }
            catch (InvalidOperationException ex)
            {
                _Status = Status.Error;
                MessageBox.Show(string.Format("CreateView {0} Error: InvalidOperationException:{1} ", plugin.ToString(), ex.ToString()));
            }
            catch (StackOverflowException ex)
            {
                _Status = Status.Error;
                MessageBox.Show(string.Format("CreateView {0} Error: StackOverflowException: {1}", plugin.ToString(), ex.ToString()));
            }
        }

        /// <summary>
        /// Inserts data from xml into tables of interest
        /// </summary>
        private void InsertData()
        {
            string dataDir;

            // We walk up the directory tree from the Definitions/x.Definitions.dll to find a data directory
            for (string testDir = _DatabaseDefinitionFile; null != testDir; testDir = Path.GetDirectoryName(testDir))
            {
                dataDir = Path.Combine(testDir, "Data");
                if (System.IO.Directory.Exists(dataDir))
                {
                    InsertData(dataDir);
                    return;
                }
            }
        }

        private void InsertData(string dataDir)
        {
            string[] xmlFiles = Directory.GetFiles(dataDir, "*.xml");

            foreach (string xmlFile in xmlFiles)
            {
                XmlToSql.InsertXml(_Db, xmlFile);
            }
        }

        private void DisplayError(string errMessage)
        {
            MessageBox.Show("Error: " + errMessage);
        }

        /// <summary>
        /// Keeps the text after the last '.', so a type name "A.B.Table1" gives "Table1".
        /// </summary>
        internal static string GetTableName(string tableName)
        {
            string[] name = tableName.Split('.');
            return name[name.Length - 1];
        }
    }
}
