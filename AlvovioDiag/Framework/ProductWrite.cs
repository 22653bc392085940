using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Base of every product plugin (class X : ProductWrite, IPlugin). The plugin's Init calls
    /// InitProduct, which detects the product (FindProduct, AfterFindProduct), records it as an
    /// SdProd row and records the scans of its product XML (ProductFromXml) as SdProdScan and
    /// SdProdScriptFile rows. A session database read from a file is not detected again: the
    /// product is restored from its row (RestoreFromDb).
    /// </summary>
    public abstract class ProductWrite
    {
        private Db _Db;
        private ObjectName _Source;

        /// <summary>
        /// RowId of the product's SdProd row, the key of its scans.
        /// </summary>
        private long _ProdRowId;

        //---------------------------------------------------------
        // Constructor
        //---------------------------------------------------------
        protected ProductWrite()
        {
            Status = SdProdTbl.ProductStatus.NotInstalled;
            Version = string.Empty;
            ScanList = new List<ProductScan>();
        }

        #region Properties

        /// <summary>
        /// Language key of the product's name
        /// </summary>
        public virtual string Name { get; set; }

        public virtual string ShortName { get; set; }

        public virtual SdProdTbl.ProductType Type { get; set; }

        /// <summary>
        /// Whether the product is shown in the product list
        /// </summary>
        public virtual bool IsDisplayed { get; set; }

        /// <summary>
        /// Names of the product's XML files, embedded under "&lt;namespace&gt;.Scripts."
        /// </summary>
        public virtual List<string> ProductFileXml
        {
            get { return new List<string> { ShortName + ".xml" }; }
        }

        /// <summary>
        /// Assembly holding the product's XML and script resources
        /// </summary>
        public virtual Assembly Assembly
        {
            get { return GetType().Assembly; }
        }

        public virtual ObjectName Source
        {
            get { return _Source ?? new ObjectName(this); }
            set { _Source = value; }
        }

        /// <summary>
        /// Set by FindProduct
        /// </summary>
        public SdProdTbl.ProductStatus Status { get; protected set; }

        /// <summary>
        /// Version found by FindProduct
        /// </summary>
        public string Version { get; protected set; }

        /// <summary>
        /// SdVarClass row of the product's details, 0 when it has none
        /// </summary>
        public long VarClassUID { get; protected set; }

        /// <summary>
        /// Scans of the product, filled from its product XML
        /// </summary>
        public List<ProductScan> ScanList { get; private set; }

        /// <summary>
        /// The session database. Opened on first use and opened again when it was closed (e.g.
        /// by a save) or when the session database is another file.
        /// </summary>
        public Db Db
        {
            get
            {
                if (_Db == null || _Db.State != ConnectionState.Open ||
                    !string.Equals(_Db.FileName, App.Current.Sdb.FileNameInTemp, StringComparison.OrdinalIgnoreCase))
                {
                    _Db = App.Current.Sdb.OpenDb(Source);
                }
                return _Db;
            }
        }

        /// <summary>
        /// Versions of the product the tool knows, written as SdProdVersion rows
        /// </summary>
        protected virtual ICollection<SdProdVersion> RecognizedVersions
        {
            get { return new List<SdProdVersion>(); }
        }

        /// <summary>
        /// Security advisories of the product, written as SdSecurityAdvisory rows
        /// </summary>
        protected virtual ICollection<SdSecurityAdvisory> SecurityAdvisories
        {
            get { return new List<SdSecurityAdvisory>(); }
        }

        #endregion

        #region Methods

        //---------------------------------------------------------
        // FindProduct - detect the product: set Status, Version and
        // map its folders (MapDir)
        //---------------------------------------------------------
        public abstract void FindProduct();

        //---------------------------------------------------------
        // AfterFindProduct - runs after FindProduct: records the
        // versions and security advisories the product knows
        //---------------------------------------------------------
        public virtual void AfterFindProduct()
        {
            foreach (SdProdVersion version in RecognizedVersions)
                version.Write(Db);

            foreach (SdSecurityAdvisory advisory in SecurityAdvisories)
                advisory.Write(Db);
        }

        //---------------------------------------------------------
        // RestoreFromDb - a session read from a file: reload the
        // product's scans recorded in it
        //---------------------------------------------------------
        public virtual void RestoreFromDb()
        {
            ScanList.Clear();
            SqlWhere where = new SqlWhere();
            where.And(SdProdScanTbl.ProdRowIdFK, SqlWhere.Operator.Equal, _ProdRowId);
            foreach (ProductScan scan in ProductScan.LookupList(Db, where))
            {
                SqlWhere fileWhere = new SqlWhere();
                fileWhere.And(SdProdScriptFileTbl.ProdScanRowIdFK, SqlWhere.Operator.Equal, scan.RowId);
                foreach (SdProdScriptFile file in SdProdScriptFile.LookupList(Db, fileWhere, SqlInst.OrderBy.Descending))
                    scan.ScriptFileList.Add(new ScriptFile(file, ShortName));
                ScanList.Add(scan);
            }
        }

        //---------------------------------------------------------
        // InitProduct - called by the plugin's Init: detect the
        // product, record it and the scans of its product XML
        //---------------------------------------------------------
        public void InitProduct()
        {
            if (App.Current.Sdb.IsReadOnly)
            {
                RestoreProduct();
                return;
            }

            FindProduct();
            AfterFindProduct();

            SdProd prod = new SdProd();
            prod.ShortName = ShortName;
            prod.Name = Name;
            prod.Status = Status;
            prod.Version = Version;
            prod.VarClassUID = VarClassUID;
            prod.Write(Db);
            _ProdRowId = prod.RowId;

            // The scans depend on Status and Version, so the XML is read after detection.
            ScanList.Clear();
            ProductFromXml.Parse(this);
            foreach (ProductScan scan in ScanList)
                scan.Write(Db, _ProdRowId, ShortName);
        }

        //---------------------------------------------------------
        // RestoreProduct - Status, Version and VarClassUID from the
        // product's row, then the product's own restore
        //---------------------------------------------------------
        private void RestoreProduct()
        {
            SdProd prod = SdProd.Lookup(Db, ShortName);
            if (prod != null)
            {
                _ProdRowId = prod.RowId;
                Status = prod.Status;
                Version = prod.Version;
                VarClassUID = prod.VarClassUID;
            }
            RestoreFromDb();
        }

        //---------------------------------------------------------
        // FindScan - the scan with this title, or null
        //---------------------------------------------------------
        public ProductScan FindScan(string title)
        {
            return ScanList.Find(scan => scan.Title == title);
        }

        //---------------------------------------------------------
        // MapDir - collect the directory at path and name it
        // varName (FsRegMap, read by FsRegMap.GetPath and by
        // %varName% expansion). A name mapped again is replaced;
        // an empty path maps no directory.
        //---------------------------------------------------------
        public void MapDir(SystemView view, string path, string varName)
        {
            long dirId = new FileInfoCollector(Db).CollectDirectoryInfo(path, view);

            Sql<FsRegMapTbl> delete = new Sql<FsRegMapTbl>(Db);
            delete.Where.And(FsRegMapTbl.Name, SqlWhere.Operator.Equal, varName);
            delete.Delete(DbException.Throw.No);

            FsRegMap map = new FsRegMap();
            map.Name = varName;
            map.Id = dirId;
            map.LinkType = FsRegMapTbl.LinkType.Dir;
            map.View = view;
            map.ShortName = ShortName;
            map.Write(Db);
        }

        #endregion
    }
}
