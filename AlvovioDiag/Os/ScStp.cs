using System;
using System.Collections.Generic;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
    // Used for storing information about a Hawking Or NON Hawking virus defs folder
    public class HawkingDefUsage {
        public DirectoryInfo Dir { get; private set; }
        public string Product { get; private set; }

        public HawkingDefUsage(DirectoryInfo dir, string product) {
            Dir = dir;
            Product = product;
        }
        /// <summary>
        /// This constructor checks to see if this is there and if it isn't then it creates a record
        /// </summary>
        /// <param name="hawkingDef">HawkingDef instance</param>
        /// <param name="dir">Directory being collected.</param>
        public HawkingDefUsage(HawkingDef hawkingDef, DirectoryInfo dir, string product)
            : this(dir, product) {

            // If the dir in this have been collected then do not recollect it
            if(!IsCollected(hawkingDef)) {
                // The SyvenorDef built here is never used afterwards; only the insert below
                // records the usage.
                SyvenorDef syvenorDef = new SyvenorDef {
                    Type = hawkingDef.Type,
                };

                Sql<SyvenorDefUsageTbl> sql = new Sql<SyvenorDefUsageTbl>(hawkingDef.Db);
                sql.AddField(SyvenorDefUsageTbl.DefTypeIFK, (int)hawkingDef.Type);
                sql.AddField(SyvenorDefUsageTbl.Product_LTH, Product);
                sql.AddField(SyvenorDefUsageTbl.DirUidFK, Dir.UID);
                // The check above and this insert together keep a single row per (def type,
                // product, directory) for each run.
                sql.Insert(DbException.Throw.OnError);
            }
        }
        /// <summary>
        /// A row counts as collected when def type, product and directory UID all match, so the
        /// same folder under another product gets its own row.
        /// </summary>
        private bool IsCollected(HawkingDef hawkingDef) {
            Sql<SyvenorDefUsageTbl> sql = new Sql<SyvenorDefUsageTbl>(hawkingDef.Db);
            sql.Where.And(SyvenorDefUsageTbl.DefTypeIFK, SqlWhere.Operator.Equal, (int)hawkingDef.Type);
            sql.Where.And(SyvenorDefUsageTbl.Product_LTH, SqlWhere.Operator.Equal, Product);
            sql.Where.And(SyvenorDefUsageTbl.DirUidFK, SqlWhere.Operator.Equal, Dir.UID);
            return sql.IsRowsReturned();
        }
    }
    
    public class SyvenorDefDir {

        internal string Guid { get; set; }
        public SyvenorDefDirTbl.Type Type { get; set; }
        public SyvenorDefTbl.Type DefType { get; set; }
        public List<SyvenorDefDirStatus> StatusList { get; private set; }
        public DirectoryInfo Dir { get; set; }

        public SyvenorDefDir() {
            StatusList = new List<SyvenorDefDirStatus>();
            Guid = SdGuid.Guid();
        }
        /// <summary>
        /// The directory row is inserted before its status rows, and each status row carries this
        /// Guid as its foreign key.
        /// </summary>
        public void Write(Db db) {
            Sql<SyvenorDefDirTbl> sql = new Sql<SyvenorDefDirTbl>(db);
            sql.AddField(SyvenorDefDirTbl.Guid, Guid);
            sql.AddField(SyvenorDefDirTbl.DefTypeIFK, (int)DefType);
            sql.AddField(SyvenorDefDirTbl.HawkingTypeI, (int)Type);
            sql.AddField(SyvenorDefDirTbl.HawkingType_LTH, Type.ToString()); 
            // Dir may be null, and then the row is written without a directory link.
            if(Dir != null) {
                sql.AddField(SyvenorDefDirTbl.DirUidFK, Dir.UID);            
            }
            sql.Insert(DbException.Throw.OnError);

            foreach(SyvenorDefDirStatus status in StatusList) {
                status.Write(db, Guid);
            }
        }
        /// <summary>
        /// Have all defs directories been collected?
        /// </summary>
        /// <param name="db">Db</param>
        /// <param name="type">Quick/2ndToLast/*Last</param>
        /// <param name="defFolder">Defs Dir</param>
        /// <returns>Whether it have been collected</returns>
        public static bool IsCollected(Db db, SyvenorDefTbl.Type type, DirectoryInfo defFolder) {
            Sql<SyvenorDefDirTbl> sql = new Sql<SyvenorDefDirTbl>(db);
            sql.Where.And(SyvenorDefDirTbl.DefTypeIFK, SqlWhere.Operator.Equal, (int)type);
            sql.Where.And(SyvenorDefDirTbl.DirUidFK, SqlWhere.Operator.Equal, defFolder.UID);
            return sql.IsRowsReturned();
        }
        public SyvenorDefDirStatus FindDefStatus(SdOs.OsArchitecture osArch) {
            // Returns the first status for the architecture; later statuses with the same
            // architecture are never returned.
            int index = StatusList.FindIndex(delegate(SyvenorDefDirStatus s) { return s.OsArch == osArch; });
            if(index == -1) {
                return null;
            }
            return StatusList[index];
        }
        /// <summary>
        /// Reads the directory rows of defType, and appends to subDirList instead of
        /// replacing it.
        /// </summary>
        public static void Read(Db db, SyvenorDefTbl.Type defType, List<SyvenorDefDir> subDirList) {
            Sql<SyvenorDefDirTbl> sql = new Sql<SyvenorDefDirTbl>(db);
            sql.AddFields(SyvenorDefDirTbl.DefTypeIFK, SyvenorDefDirTbl.Guid, SyvenorDefDirTbl.DirUidFK, SyvenorDefDirTbl.HawkingTypeI);
            sql.Where.And(SyvenorDefDirTbl.DefTypeIFK, SqlWhere.Operator.Equal, (int)defType);

            try {
                // An empty table raises DbException here and is swallowed, so no rows simply
                // leaves subDirList unchanged.
                DataTable table = sql.ExecuteRows(DbException.Throw.OnErrorOrNoRows);

                foreach(DataRow row in table.Rows) {
                    subDirList.Add(AddDefDir(db, row));
                }
            }
            catch(DbException) {
                
            }
        }
        /// <summary>
        /// The ItemArray indexes follow the AddFields order in Read: def type, Guid, directory UID,
        /// HawkingType.
        /// </summary>
        private static SyvenorDefDir AddDefDir(Db db, DataRow defRow) {
            SyvenorDefDir syvenorDefDir = new SyvenorDefDir();
            syvenorDefDir.DefType = SdConvert.ChangeType<SyvenorDefTbl.Type>(defRow.ItemArray[0].ToString());
            syvenorDefDir.Guid = defRow.ItemArray[1].ToString();
            syvenorDefDir.Dir = DirectoryInfo.Lookup(db, SdConvert.ChangeType<long>(defRow.ItemArray[2].ToString()), null);
            syvenorDefDir.Type = SdConvert.ChangeType<SyvenorDefDirTbl.Type>(defRow.ItemArray[3].ToString());
            // Loading each directory's statuses here runs one extra query per row.
            SyvenorDefDirStatus.Read(db, syvenorDefDir.Guid, syvenorDefDir.StatusList);
            return syvenorDefDir;
        }
    }
    public class HawkingDefDir : SyvenorDefDir {

        HawkingDef _HawkingDef;
        SyvenorDefDirTbl.Type _DefTypeSource;
        SdOs.OsArchitecture _OsArchitecture;
        Dictionary<string/*File Name lower case*/, SyvenorDefFile> _DefFileList = new Dictionary<string, SyvenorDefFile>();

        /// <param name="hawkingDef">Not Null</param>
        /// <param name="catalogOs">The catalog Os</param>
        internal HawkingDefDir(HawkingDef hawkingDef, SyvenorDef.CatalogType catalogOs) {
            _HawkingDef = hawkingDef;
            _OsArchitecture = SyvenorDef.GetOsArchitecture(_HawkingDef.Db, catalogOs);
        }
        /// <param name="defFolder">Defs Dir</param>
        /// <param name="defTypeSource">DefTypes to Syvenor.DefTypes</param>
        internal void Collect(DirectoryInfo defFolder, SyvenorDefDirTbl.Type defTypeSource) {
            _DefTypeSource = defTypeSource;
            DefType = _HawkingDef.Type;
            Dir = defFolder;
            // Collects every file in the folder through the 32-bit file system view before the
            // catalogs are parsed.
            _HawkingDef.FileCollect.CollectAllFilesInDirectory(Dir.NativePath, SystemView.Bit32);

            // Both parsers add to _DefFileList, so a file listed in v.grd and in catalog.dat
            // becomes one entry with both flags set.
            ParseVGrd();
            ParseCatalogDat();
            // This needs to go after the ParseVGrd and ParseCatalog since we need to know if theses files were found first
            CollectFilesInDir();           
            // Non CatalogType.*64 files do not appear in a catalog (catalog.dat and v.grd) file but exist in the defs directory and 
            // should be show on a CatalogType.*64 system as missing     
            CheckRequiredFiles(_OsArchitecture, defTypeSource);

            // The file rows are written before the directory row, so they are kept even when the
            // directory insert fails below.
            WriteFiles();

            try {
                // Write this Me (ByRef)
                Type = GetDefDirType(_DefTypeSource);
                Write(_HawkingDef.Db);
            }
            catch(Exception) {
                // Ignore any errors. Seen this occur when run from currentdefs 
                // Unhandled exception: Alvovio.Diag.Framework.DbException: Error: System.Data.SQLite.SQLiteException (0x80004005) Error in Sql: 
                // INSERT INTO FSFILES VALUES(msiwin32_1_1_34_2@intel.dat,2000-01-01 00:00:00.000000) Details: 
                // System.Data.SQLite.SQLiteException (0x80004005): constraint failed columns NAME_LTH, WRITETIMEDT are not unique
            }
        }
        /// <summary>
        /// Parse the v.grd file and collect the Path and hash.
        /// </summary>
        private void ParseVGrd() {
            // A SHA1 line before any [File-...] header combines an empty key with the directory
            // path.
            string key = string.Empty;
            string fileName = "v.grd";
            TextFileCollector parse = new TextFileCollector(fileName);
            parse.Product = _HawkingDef.HawkingDefProduct + "." + Dir.Name;
            long uid = parse.Collect(_HawkingDef.Db, _HawkingDef.FileCollect, Dir.UID);
            FileInfo fileInfo = FileInfo.Lookup(_HawkingDef.Db, uid);
            
            // Caller's responsibility to add to FsFiles and in FsText
            if(FsObject.IsPresent(fileInfo) && fileInfo.AreContentsCollected) {
                string[] lines = TextFileCollector.GetFile(_HawkingDef.Db, uid, FsFiles.FormatType.LF).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach(string line in lines) {
                    // "[File-Name]" becomes the key "Name"; the next SHA1= line is tied to this
                    // file.
                    if(line.StartsWith("[File")) {
                        key = line.Replace("[File-", string.Empty);
                        key = key.Replace("]", string.Empty);
                    }
                    else if(line.StartsWith("SHA1=")) {
                        // The hash is collected from disk so that SetSha1Status can compare it
                        // with the listed value.
                        long fileUid = _HawkingDef.FileCollect.CollectFileHash(System.IO.Path.Combine(Dir.NativePath, key), FileInfoCollector.HashType.Sha1, SystemView.Bit32);
                        FileInfo file = FileInfo.Lookup(_HawkingDef.Db, fileUid);
                        SyvenorDefFile defFile = GetDefFile(file);
                        defFile.Sha1 = line.Replace("SHA1=", string.Empty);
                        defFile.SetSource(fileName);
                        defFile.InVGrd = true;
                        defFile.SetSha1Status(_HawkingDef.Db);
                    }
                }
            }
        }
        /// <summary>
        /// Parse the catalog.dat file and collect the Path and hash.
        /// </summary>
        private void ParseCatalogDat() {
            // Section headers like "[Files]" are kept in full with their brackets, matching the
            // names CatalogSection uses.
            string key = string.Empty;
            string fileName = "catalog.dat";
            TextFileCollector parse = new TextFileCollector(fileName);
            parse.Product = _HawkingDef.HawkingDefProduct + "." + Dir.Name;
            long uid = parse.Collect(_HawkingDef.Db, _HawkingDef.FileCollect, Dir.UID);
            FileInfo fileInfo = FileInfo.Lookup(_HawkingDef.Db, uid);

            if(FsObject.IsPresent(fileInfo) && fileInfo.AreContentsCollected) {
                string[] lines = TextFileCollector.GetFile(_HawkingDef.Db, uid, FsFiles.FormatType.LF).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach(string line in lines) {
                    if(line.Trim() == string.Empty) {
                        continue;
                    }
                    // Lines starting with "[" open a section, and every later plain line is a file
                    // name in that section.
                    if(line.StartsWith("[")) {
                        key = line;
                        continue;
                    }
                    long fileUid = _HawkingDef.FileCollect.CollectFileHash(System.IO.Path.Combine(Dir.NativePath, line), FileInfoCollector.HashType.Sha1, SystemView.Bit32);
                    FileInfo file = FileInfo.Lookup(_HawkingDef.Db, fileUid);
                    SyvenorDefFile defFile = GetDefFile(file);
                    // A file may build up several sections when it is listed in more than one.
                    defFile.Section.Add(key);
                    defFile.SetSource(fileName);
                    defFile.InCat = true;            
                    defFile.SetSha1Status(_HawkingDef.Db);
                }
            }
        }
        /// <summary>
        /// Collects all remaining files not found in the v.grd and the catalog.dat.
        /// It is best to do this after the parsing of the catalog and vgrd files to see if this file was found.
        /// </summary>
        private void CollectFilesInDir() {

            // Files found only here have no Section, so CheckRequiredFiles never looks at them.
            ICollection<FileInfo> files = Dir.GetFiles(SystemView.Bit32);
            SyvenorDefFile defFile;

            foreach(FileInfo file in files) {
                defFile = GetDefFile(file);
                // InDir is only set true for files that really exist; catalog entries that never
                // appear in this loop keep the default.
                defFile.InDir = FsObject.IsPresent(defFile.File);
                defFile.SetSource("Directory");
            }
        }
        /// <summary>
        /// For a Directory collection check and see if this Def is missing any required files
        /// </summary>
        /// <param name="osArch"></param>
        /// <param name="defTypeSource">DefTypes to Syvenor.DefTypes</param>
        private void CheckRequiredFiles(SdOs.OsArchitecture osArch, SyvenorDefDirTbl.Type defTypeSource) {

            // The sections to check come from the architecture and defTypeSource; see
            // CatalogSection.GetDefSection.
            SyvenorDefDirStatus status = new SyvenorDefDirStatus(osArch, defTypeSource);
            status.CheckRequiredFiles(_DefFileList);

            StatusList.Add(status);
        }
        /// <summary>
        /// Looks up the file (caseinsensitive) in the _DefFileList, if not exists it creates it, returns it if exists or creates then returns it.
        /// </summary>
        /// <param name="file">The file object</param>
        /// <returns>A new or existing SyvenorDefFile object</returns>
        private SyvenorDefFile GetDefFile(FileInfo file) {
            SyvenorDefFile defFile = null;


            try {
                _DefFileList.TryGetValue(file.Name.ToLower(), out defFile);
            }
            catch(Exception) {
            }
            if(defFile == null) {
                defFile = new SyvenorDefFile();
                defFile.File = file;
                _DefFileList.Add(file.Name.ToLower(), defFile);
            }
            return defFile;
        }
        private void WriteFiles() {
            foreach(KeyValuePair<string, SyvenorDefFile> file in _DefFileList) {
                file.Value.Write(_HawkingDef.Db);
            }
        }
        /// <summary>
        /// Sources that are already explicit pass through unchanged; any other source is resolved
        /// by comparing the folder with the current and last def folders.
        /// </summary>
        private SyvenorDefDirTbl.Type GetDefDirType(SyvenorDefDirTbl.Type defTypeSource) {
            switch(defTypeSource) {
                case SyvenorDefDirTbl.Type.CurrentDefs:
                case SyvenorDefDirTbl.Type.PriorDefs:
                case SyvenorDefDirTbl.Type.Installer:
                case SyvenorDefDirTbl.Type.ForSupport:
                    return defTypeSource;
            }

            // CurDefsDir and LastDefsDir must not be null when this comparison is reached.
            if(Dir.UID == _HawkingDef.CurDefsDir.UID) {
                return SyvenorDefDirTbl.Type.CurrentDefs;
            }
            if(Dir.UID == _HawkingDef.LastDefsDir.UID) {
                return SyvenorDefDirTbl.Type.PriorDefs;
            }
            return defTypeSource;
        }

    }
    /// <summary>
    /// Any work is done from the constructor; Collect only builds an instance and discards it.
    /// </summary>
    class HawkingDefReg {

        HawkingDef _HawkingDef;
        RegistryCollector _Reg;
        FileInfoCollector _Dir;

        internal static void Collect(HawkingDef hawkingDef) {
            new HawkingDefReg(hawkingDef);
        }      
        internal HawkingDefReg(HawkingDef hawkingDef) {
            _HawkingDef = hawkingDef;
            _Reg = new RegistryCollector(_HawkingDef.Db);
            _Dir = new FileInfoCollector(_HawkingDef.Db);

            // The HawkingDef subclass picks the registry keys and calls back into
            // CollectFromRegKey.
            hawkingDef.CollectDefReg(this);
        }
        /// <summary>
        /// Each value under the key is taken as a directory path; the value name is stored as the
        /// product.
        /// </summary>
        internal void CollectFromRegKey(string regKeyPath) {
            try {
                // Read through the 64-bit registry view, so the Wow6432Node paths given by callers
                // are read literally.
                long regUid = _Reg.CollectKeyValues(regKeyPath, SystemView.Bit64);
                StRegKey regKey = StRegKey.Lookup(_HawkingDef.Db, regUid);
                if(StRegKey.IsPresent(regKey)) {
                    long dirUid;
                    foreach(StRegValue regValue in regKey.GetValues()) {
                        dirUid = _Dir.CollectDirectoryInfo(Framework.WinApi.Path.UnquoteSpaces(regValue.Value), SystemView.Bit64);
                        DirectoryInfo dirInfo = DirectoryInfo.Lookup(_HawkingDef.Db, dirUid, null);
                        Write(regValue, dirInfo);
                    }
                }
            }
            catch(Exception) {
            }            
        }
        private void Write(StRegValue regValue, DirectoryInfo dirInfo) {
            Sql<SyvenorDefRegTbl> sql = new Sql<SyvenorDefRegTbl>(_HawkingDef.Db);
            sql.AddField(SyvenorDefRegTbl.DefTypeIFK, (int)_HawkingDef.Type);
            sql.AddField(SyvenorDefRegTbl.Product_LTH, regValue.Name);
            sql.AddField(SyvenorDefRegTbl.DirUidFK, dirInfo.UID);
            sql.AddField(SyvenorDefRegTbl.RegValueIdFK, regValue.UID);
            sql.Insert(DbException.Throw.OnError);
        }
    }
}
