/*
 * Works out, for one definitions directory and one OS architecture, which files named in the
 * relevant catalog sections are missing or corrupted, and stores or reloads that result. The
 * two-argument constructor picks Sections through CatalogSection. CheckRequiredFiles then walks
 * each section, gathers the def files tagged with it, skips the listed 16-bit names and fills
 * MissingFiles and CorruptedFiles. Write stores one row keyed by the owning directory's Guid, and
 * Read rebuilds statuses from such rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
    public class SyvenorDefDirStatus {

        public SdOs.OsArchitecture OsArch { get; private set; }
        public List<string> MissingFiles { get; private set; }
        public List<string> CorruptedFiles { get; private set; }
        public List<string> Sections { get; set; }

        /// <summary>
        /// These names are compared against lower-cased file names, so entries must stay lower
        /// case. Files listed here are never reported as missing or corrupted.
        /// </summary>
        List<string> _Exclude16BitFiles = new List<string> {
            "ecbootil.vxd",
            "naveng.vxd",
            "naveng.exp",
            "naveng16.dll",
            "navex15.vxd",
            "navex15.exp",
            "navex16a.dll",
        };

        /// <summary>
        /// AddDefStatus uses this constructor and fills the lists from a stored row. Sections stays
        /// empty unless it is set afterwards.
        /// </summary>
        public SyvenorDefDirStatus(SdOs.OsArchitecture osArch) {
            OsArch = osArch; 
            MissingFiles = new List<string>();
            CorruptedFiles = new List<string>();
            Sections = new List<string>();
        }
        public SyvenorDefDirStatus(SdOs.OsArchitecture osArch, SyvenorDefDirTbl.Type type)
            : this(osArch) {
            // Replaces the empty list from the chained constructor with the list held by a fresh
            // CatalogSection for this architecture.
            Sections = new CatalogSection(osArch).GetDefSection(type);
        }
        /// <summary>
        /// Fills the missing file list and the corrupted file list
        /// </summary>
        /// <param name="defFileList">Def files by lower case file name</param>
        [TESTED]
        public void CheckRequiredFiles(Dictionary<string/*file name lower case*/, SyvenorDefFile> defFileList) {
            // A file tagged with two of the sections is checked once per section, so its name can
            // appear twice in MissingFiles or CorruptedFiles.
            foreach(string section in Sections) {
                foreach(SyvenorDefFile defFile in GetFilesInSection(section, defFileList)) {    
                    if(!_Exclude16BitFiles.Contains(defFile.File.Name.ToLower())) {
                        CheckIfMissing(defFile);
                        CheckIfCorrupted(defFile);
                    }
                }
            }
        }
        private List<SyvenorDefFile> GetFilesInSection(string section, Dictionary<string, SyvenorDefFile> defFileList) {
            List<SyvenorDefFile> fileList = new List<SyvenorDefFile>();
            List<string> sections;
            foreach(KeyValuePair<string /*File name lower case*/, SyvenorDefFile> defFile in defFileList) {
                sections = defFile.Value.Section;
                // Section names must match exactly and case-sensitively. For example, a file
                // tagged "[Files]" is found for the section "[Files]" but not for "[files]".
                if(sections.FindIndex(delegate(string s) { return s == section; }) != -1) {
                    fileList.Add(defFile.Value);
                }
            }
            return fileList;
        }
        private void CheckIfMissing(SyvenorDefFile defFile) {
            // iron.sig and iron.grd, in any letter case, are never reported as missing, but they
            // can still be reported as corrupted.
            if(defFile.File.Name.Equals("iron.sig", StringComparison.OrdinalIgnoreCase) ||
                    defFile.File.Name.Equals("iron.grd", StringComparison.OrdinalIgnoreCase)) {
                return;
            }
            if(!defFile.InDir) {
                MissingFiles.Add(defFile.File.Name);
            }
        }
        private void CheckIfCorrupted(SyvenorDefFile defFile) {
            // A file counts as corrupted only when it is present in the directory, it is listed in
            // v.grd, and its Sha1Status is anything other than ValidSha1Found. Files absent from
            // v.grd are never flagged here.
            if(defFile.InDir && defFile.InVGrd && defFile.Sha1Status != SyvenorDefFileTbl.Sha1Status.ValidSha1Found) {
                CorruptedFiles.Add(defFile.File.Name);
            }
        }
        internal void Write(Db db, string syvenorDefDirGuid) {
            Sql<SyvenorDefDirStatusTbl> sql = new Sql<SyvenorDefDirStatusTbl>(db);
            sql.AddField(SyvenorDefDirStatusTbl.GuidFK, syvenorDefDirGuid);
            sql.AddField(SyvenorDefDirStatusTbl.OsArch, OsArch.ToString());
            // Each list is stored as comma-joined text beside its count, and AddDefStatus turns
            // the text back into lists with SdString.ToList.
            sql.AddField(SyvenorDefDirStatusTbl.MissingFiles, SqlInst.Delimit(MissingFiles, ","));
            sql.AddField(SyvenorDefDirStatusTbl.MissingCnt, MissingFiles.Count);
            sql.AddField(SyvenorDefDirStatusTbl.CorruptedFiles, SqlInst.Delimit(CorruptedFiles, ","));
            sql.AddField(SyvenorDefDirStatusTbl.CorruptedCnt, CorruptedFiles.Count);
            sql.AddField(SyvenorDefDirStatusTbl.Sections, SqlInst.Delimit(Sections, ","));           
            sql.Insert(DbException.Throw.OnError);
        }
        internal static void Read(Db db, string guid, List<SyvenorDefDirStatus> statusList) {
            Sql<SyvenorDefDirStatusTbl> sql = new Sql<SyvenorDefDirStatusTbl>(db);
            sql.AddFields(SyvenorDefDirStatusTbl.OsArch, SyvenorDefDirStatusTbl.MissingFiles, SyvenorDefDirStatusTbl.CorruptedFiles, SyvenorDefDirStatusTbl.Sections);
            sql.Where.And(SyvenorDefDirStatusTbl.GuidFK, SqlWhere.Operator.Equal, guid);

            try {
                // With OnErrorOrNoRows, finding no matching rows raises DbException, which the
                // catch swallows, so statusList is left as it was. Rows that are found are
                // appended and never replace earlier entries.
                DataTable table = sql.ExecuteRows(DbException.Throw.OnErrorOrNoRows);

                foreach(DataRow row in table.Rows) {
                    statusList.Add(AddDefStatus(db, row));
                }
            }
            catch(DbException) {

            }
        }
        private static SyvenorDefDirStatus AddDefStatus(Db db, DataRow defStatusRow) {
            // The column order follows the AddFields call in Read: OsArch, MissingFiles,
            // CorruptedFiles, Sections. The stored counts are not read back.
            SyvenorDefDirStatus syvenorDefDirStatus = new SyvenorDefDirStatus(SdConvert.ChangeType<SdOs.OsArchitecture>(defStatusRow.ItemArray[0].ToString()));
            syvenorDefDirStatus.MissingFiles = SdString.ToList(defStatusRow.ItemArray[1].ToString());
            syvenorDefDirStatus.CorruptedFiles = SdString.ToList(defStatusRow.ItemArray[2].ToString());
            syvenorDefDirStatus.Sections = SdString.ToList(defStatusRow.ItemArray[3].ToString());
            return syvenorDefDirStatus;
        }


    }
}
