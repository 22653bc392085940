/*
 * Holds one definition set's database record: its type, its base folder, its usage.dat and
 * definfo.dat files, and the folder rows beneath it. Write inserts the record. Read loads the
 * first record of a type, then has its folder rows placed in SubDirList, which both FindDefDir
 * methods search. GetOsArchitecture turns a catalog choice into a processor architecture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    public class SyvenorDef
    {
        public enum CatalogType
        {
            PerOs,
            Win32,
            Win64,
        }

        public SyvenorDefTbl.Type Type { get; set; }
        public DirectoryInfo Dir { get; set; }
        public FileInfo UsageFile { get; set; }
        public FileInfo DefInfoFile { get; set; }

        internal List<SyvenorDefDir> SubDirList { get; private set; }

        public SyvenorDef()
        {
            SubDirList = new List<SyvenorDefDir>();
        }

        /// <summary>
        /// Win32 and Win64 map directly. PerOs uses the architecture stored for the execution
        /// folder, and falls back to the running app's own if that lookup throws.
        /// </summary>
        public static Framework.SdOs.OsArchitecture GetOsArchitecture(Db db, SyvenorDef.CatalogType osType)
        {
            switch (osType)
            {
                case CatalogType.Win32:
                    return Framework.SdOs.OsArchitecture.x86;
                case CatalogType.Win64:
                    return Framework.SdOs.OsArchitecture.amd64;
                default:
                    try
                    {
                        return DbVarClass<SdSystem>.Lookup(db, App.Current.ExecutionDir).Architecture;
                    }
                    catch (Exception) { }
                    return App.Current.Architecture;
            }
        }

        /// <summary>
        /// HawkingDef passes this to each HawkingDefDir it creates.
        /// </summary>
        public virtual CatalogType CatalogOs
        {
            get { return CatalogType.PerOs; }
        }

        /// <summary>
        /// Adds the folder and the two file references only when they are set, so a def without Dir
        /// inserts no folder link.
        /// </summary>
        public void Write(Db db)
        {
            var sql = new Sql<SyvenorDefTbl>(db);
            sql.AddField(SyvenorDefTbl.DefTypeI, (int)Type);
            sql.AddField(SyvenorDefTbl.DefType_LTH, Type.ToString());
            if (UsageFile != null) sql.AddField(SyvenorDefTbl.UsageIdFK, UsageFile.UID);
            if (DefInfoFile != null) sql.AddField(SyvenorDefTbl.DefInfoIdFK, DefInfoFile.UID);
            if (Dir != null) sql.AddField(SyvenorDefTbl.DirUidFK, Dir.UID);
            sql.Insert(DbException.Throw.ExceptionAndStop);
        }

        /// <summary>
        /// Returns false, leaving SubDirList untouched, when no record exists for the type.
        /// </summary>
        public bool Read(Db db, SyvenorDefTbl.Type defType)
        {
            // Each def has a syvenorDef and N syvenorDefDir rows. 
            // A def should only have one syvenorDef.

            if (ReadSyvenorDef(db, defType))
            {
                SyvenorDefDir.Read(db, defType, SubDirList);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first folder matching both the folder type and the definition type, or null.
        /// </summary>
        public SyvenorDefDir FindDefDir(SyvenorDefDirTbl.Type recentcyType, SyvenorDefTbl.Type defType)
        {
            foreach (var syvenorDefDir in SubDirList)
            {
                if (syvenorDefDir.Type == recentcyType && syvenorDefDir.DefType == defType)
                    return syvenorDefDir;
            }

            return null; // the first time hawking is ran on a virus def, it will not find current
        }

        /// <summary>
        /// Matches on folder type alone and returns the first hit or null.
        /// </summary>
        public SyvenorDefDir FindDefDir(SyvenorDefDirTbl.Type type)
        {
            var index = SubDirList.FindIndex(s => s.Type == type);
            if (index == -1) return null;
            return SubDirList[index];
            
        }

        ///
        ///dirs
        ///
        private bool ReadSyvenorDef(Db db, SyvenorDefTbl.Type defType)
        {
            var sql = new Sql<SyvenorDefTbl>(db);
            sql.AddFields(new[] { SyvenorDefTbl.DirUidFK, SyvenorDefTbl.UsageIdFK, SyvenorDefTbl.DefInfoIdFK });
            sql.Where.And(SyvenorDefTbl.DefTypeI, SqlWhere.Operator.Equal, (int)defType);

            try
            {
                var table = sql.ExecuteRows(DbException.Throw.OneExceptionStopFurther);
                var exMsg = string.Empty; // exception message was rather have this then possibly add several strings for the same string
                try
                {
                    // Only the first returned row is used, even if several exist.
                    if (table.Rows.Count > 0)
                    {
                        DataRow row = table.Rows[0];

                        // exMsg is reset before each step, so a failure report names the field
                        // being set and the raw value being converted.
                        exMsg = "Exception caught in Alvovio.Diag.Os.SyvenorDef.ReadSyvenorDef setting Dir with ChangeType<long>: " + row.ItemArray[0].ToString();
                        Dir = DirectoryInfo.Lookup(db, SdConvert.ChangeType<long>(row.ItemArray[0].ToString()));                       

                        exMsg = "Exception caught in Alvovio.Diag.Os.SyvenorDef.ReadSyvenorDef setting UsageFile with ChangeType<long>: " + row.ItemArray[1].ToString();
                        UsageFile = FileInfo.Lookup(db, SdConvert.ChangeType<long>(row.ItemArray[1].ToString()));
 
                        exMsg = "Exception caught in Alvovio.Diag.Os.SyvenorDef.ReadSyvenorDef setting DefInfoFile with ChangeType<long>: " + row.ItemArray[2].ToString();
                        DefInfoFile = FileInfo.Lookup(db, SdConvert.ChangeType<long>(row.ItemArray[2].ToString()));

                        exMsg = "Exception caught in Alvovio.Diag.Os.SyvenorDef.ReadSyvenorDef setting Type";
                        // Type is set last, so after a failure Type keeps its old value while Dir
                        // or the file properties may already hold new ones.
                        Type = defType;
                        return true; // found
                    }
                }
                catch (Exception e) { new ExceptionCaught(exMsg, e); }
            }
            catch (DbException) { }
            // Reached when no row exists, on a database error, or when a conversion or lookup
            // fails.
            return false; // not found
     
        }
    }
}
