/*
 * Builds one database row describing a definition file: where it sits, whether it appears in the
 * catalog, in the VGrd list and in its directory, and whether its hash matches. Callers fill the
 * flags, Section, Sha1 and File, optionally refresh File through SetSha1Status, then call Write
 * once to insert the row. Write derives the hash status from the expected Sha1 and from File's
 * collected SHA1 and presence.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
    public class SyvenorDefFile {
        /// <summary>
        /// The setter stores the value uppercased, so "ab12" is kept as "AB12" and every comparison
        /// below sees the uppercase form.
        /// </summary>
        public string Sha1 { get { return _Sha1; } set { _Sha1 = value.ToUpper(); } }

        public List<string> Section { get; private set; }
        public string Source { get; private set; }
        public bool InCat { get; set; }
        public bool InVGrd { get; set; }
        public bool InDir { get; set; }

        public FileInfo File { get; set; }
        public SyvenorDefFileTbl.Sha1Status Sha1Status { get; set; }

        private string _Sha1 = string.Empty;

        /// <summary>
        /// Everything starts as absent, with status NOT_PRESENT, until Write or SetSha1Status sets
        /// it.
        /// </summary>
        public SyvenorDefFile() {
            Section = new List<string>();
            InCat = false;
            InVGrd = false;
            InDir = false;
            Sha1Status = SyvenorDefFileTbl.Sha1Status.NOT_PRESENT;
        }

        /// <summary>
        /// Keeps the first non-empty value; once Source holds text, later calls leave it unchanged.
        /// </summary>
        public void SetSource(string source) {

            if (string.IsNullOrEmpty(Source)) {
                Source = source;
            }
        }

        public void SetSha1Status(Db db) {

            // File must already carry a UID; it is replaced by the record looked up in db, and
            // only an exact match with Sha1 gives OK.
            File = FileInfo.Lookup(db, File.UID);
            Sha1Status = File.SHA1.CompareTo(Sha1) == 0 ? SyvenorDefFileTbl.Sha1Status.OK : SyvenorDefFileTbl.Sha1Status.CHANGED;
        }

        public void Write(Db db) {
            Sql<SyvenorDefFileTbl> sql = new Sql<SyvenorDefFileTbl>(db);

            sql.AddField(SyvenorDefFileTbl.DirUidFK, File.ParentUID);

            sql.AddField(SyvenorDefFileTbl.FileUidFK, File.UID);

            if (string.IsNullOrEmpty(Sha1)) {
                WriteShaStatus(sql, SyvenorDefFileTbl.Sha1Status.NOT_PRESENT);
            } else {
                sql.AddField(SyvenorDefFileTbl.VGrdSha1, Sha1);
            }

            // A present file gets OK or CHANGED only if a collected hash exists; a missing file
            // that still has a collected hash is marked DELETED.
            if (FsObject.IsPresent(File)) {
                sql.AddField(SyvenorDefFileTbl.InDir, true);

                // The status compares the file's collected SHA1 with the expected Sha1.
                if (!string.IsNullOrEmpty(File.SHA1)) {
                    WriteShaStatus(sql, File.SHA1.CompareTo(Sha1) == 0 ? SyvenorDefFileTbl.Sha1Status.OK : SyvenorDefFileTbl.Sha1Status.CHANGED);
                }
            } else {
                sql.AddField(SyvenorDefFileTbl.InDir, false);

                if (!string.IsNullOrEmpty(File.SHA1)) {
                    WriteShaStatus(sql, SyvenorDefFileTbl.Sha1Status.DELETED);
                }
            }
            
            sql.AddField(SyvenorDefFileTbl.InCat, InCat);
            sql.AddField(SyvenorDefFileTbl.InVGrd, InVGrd);
            // Sections are stored as one comma-joined string.
            sql.AddField(SyvenorDefFileTbl.CatSections, Sql<SyvenorDefFileTbl>.Delimit(Section, ","));
            sql.AddField(SyvenorDefFileTbl.Source, Source);

            sql.Insert();
        }

        private void WriteShaStatus(Sql<SyvenorDefFileTbl> sql, SyvenorDefFileTbl.Sha1Status status) {
            // The status is stored both as its integer value and as its name.
            sql.AddField(SyvenorDefFileTbl.Sha1StatusI, (int)status);
            sql.AddField(SyvenorDefFileTbl.Sha1Status_LTH, status.ToString());
        }
    }
}
