/*
 * Finds an installed definition set and records its folders and files in the diagnostic database.
 * Create picks a subclass, and its IsDefInstalled locates the base folder and sets Dir.
 * CollectBaseDefFolder gathers that folder's files, then parses definfo.dat for the current and
 * last definition folders and usage.dat for per-product usage folders. CollectCurrentDefs uses
 * that parsed state to store each folder not yet recorded, then writes the definition row and its
 * registry data once. Db and FileCollect are used by every lookup, so they must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Os
{
    public class HawkingDef : SyvenorDef
    {
        internal Db Db { get; set; }
        internal FileInfoCollector FileCollect { get; set; }

        /// <summary>
        /// Set from the CurrentDefs line of definfo.dat; it stays null when that line is missing or
        /// fails to parse, and CollectCurrentDefs then does nothing.
        /// </summary>
        internal DirectoryInfo CurDefsDir;
        internal DirectoryInfo LastDefsDir;
        List<HawkingDefUsage> _HawkingDefUsageList = new List<HawkingDefUsage>();

        #region STATIC METHODS
        /// <summary>
        /// Returns a new instance for the given type, or null for any type without a case, so
        /// callers must check the result.
        /// </summary>
        internal static HawkingDef Create(SyvenorDefTbl.Type defType)
        {
            switch (defType)
            {
                // Only Scc161Client does a Create to get all common methods.
                // All derived classes handle specific product nuances.
                case SyvenorDefTbl.Type.SyvenorDataVirusDefs32: return new SyvenorDataVirusDefs32();
                case SyvenorDefTbl.Type.EPClientAvengeDefs: return new EPClientAvengeDefs();
                case SyvenorDefTbl.Type.EPClientVirusDefs: return new EPClientVirusDefs();
                case SyvenorDefTbl.Type.EPClientBASHDefs: return new EPClientBASHDefs();
                case SyvenorDefTbl.Type.EPClientSCDDefs: return new EPClientSCDDefs();
                case SyvenorDefTbl.Type.EPClientIPSDefs: return new EPClientIPSDefs();
                case SyvenorDefTbl.Type.EPClientIronRevocationDefs: return new EPClientIronRevocationDefs();
                case SyvenorDefTbl.Type.EPClientIronSettingsDefs: return new EPClientIronSettingsDefs();
                case SyvenorDefTbl.Type.EPClientIronWhiteListDefs: return new EPClientIronWhiteListDefs();
                case SyvenorDefTbl.Type.EPClientEFAVTDefs: return new EPClientEFAVTDefs();
                case SyvenorDefTbl.Type.EPClientSRTSPSettingsDefs: return new EPClientSRTSPSettingsDefs();
                case SyvenorDefTbl.Type.EPClientNTPDefs: return new EPClientNTPDefs();
            }
            return null;
        }
        #endregion STATIC METHODS

        public enum Speed
        {
            Quick,      // just collect defs dir info
            ForSupport, // collect defs file contents
        }

        /// <summary>
        /// Label for collected text files, for example Def.EPClientVirusDefs.
        /// </summary>
        internal string HawkingDefProduct { get { return "Def." + Type.ToString(); } }

        internal virtual bool IsDefInstalled() { return false; }
        internal virtual void CollectDefReg( HawkingDefReg hawkingDefReg) {}

        /// <summary>
        /// Reads a folder path from a registry value, stores it in Dir and reports whether that
        /// folder exists; any exception gives false.
        /// </summary>
        internal bool IsDefInstalled(string regPath, string regValue)
        {
            try
            {
                Dir = DirectoryInfo.LookupFromRegistryValue(Db, regPath, regValue, SystemView.Physical);
                return FsObject.IsPresent(Dir);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Builds the folder path from a PathExpansionMap entry plus a suffix: if DEFINITIONSROOT
        /// expands to R, the path is R\Definitions\VirusDefs. Dir is set to that folder, and the
        /// result is false if it is absent or any step throws.
        /// </summary>
        internal bool IsDefInstalledPEM(string regValue, string additionalPath)
        {
            try
            {
                string value = FromPathExpansionMap(regValue, SystemView.Physical);
                Dir = DirectoryInfo.LookupByPath(Db, value + additionalPath, SystemView.Physical);
                return FsObject.IsPresent(Dir);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Both files are set only by ParseDefInfo and ParseUsage when found with contents, so this
        /// is meaningful only after CollectBaseDefFolder.
        /// </summary>
        internal bool IsUsageAndDefInfoPresent()
        {
            if (FsObject.IsPresent(UsageFile) && FsObject.IsPresent(DefInfoFile))
                return true;
            return false;
        }

        /// <summary>
        /// Needs Dir from a successful install check; the two parses fill the state that
        /// CollectCurrentDefs reads.
        /// </summary>
        internal void CollectBaseDefFolder()
        {
            // base dir
            FileCollect.CollectAllFilesInDirectory(Dir.NativePath, SystemView.Live);
            ParseDefInfo();         // CurDefsDir, LastDefsDir
            ParseUsage();           // HawkingDefUsageList
        }

        /// <summary>
        /// Each folder is stored only if no row exists for this type and folder.
        /// </summary>
        internal void CollectCurrentDefs()
        {
            if (CurDefsDir != null)
            {
                // dir and files
                if (!SyvenorDefDir.IsCollected(Db, Type, CurDefsDir))
                {
                    HawkingDefDir hawkingDefDir = new HawkingDefDir(this, CatalogOs);
                    hawkingDefDir.Collect(CurDefsDir, SyvenorDefDirTbl.Type.CurrentDefs);
                }

                // usage folders
                foreach (var usage in _HawkingDefUsageList)
                {
                    if (!SyvenorDefDir.IsCollected(Db, Type, usage.Dir))
                    {
                        HawkingDefDir hawkingDefDir = new HawkingDefDir(this, CatalogOs);
                        hawkingDefDir.Collect(usage.Dir, SyvenorDefDirTbl.Type.Usage);
                    }
                }

                // syvenorDef
                if (!IsCollected())
                {                    
                    // Writing the row first makes IsCollected true on any later call, so neither
                    // the row nor the registry data is collected twice.
                    Write(Db);                    
                    HawkingDefReg.Collect(this); 
                }
            }
        }

        internal void CollectAllDefs()
        {
        }

        #region DEFINFO.DAT
        /// <summary>
        /// Lines are split on CRLF or LF with blanks dropped; only lines containing '=' are parsed,
        /// and a read failure leaves both folders as they were.
        /// </summary>
        void ParseDefInfo()
        {
            FileInfo fileInfo = null;

            if (GetDefTextFile(Dir.UID, "definfo.dat", out fileInfo))
            {
                DefInfoFile = fileInfo;
                try
                {
                    string definfoString = TextFileCollector.GetFile(Db, DefInfoFile.UID, FsFiles.FormatType.AsIs);
                    string[] lines = definfoString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in lines)
                    {
                        if (line.Contains("=")) SetDefDir(line);
                    }
                }
                catch (Exception) { }
            }
        }

        // Need this method, as we need FILES REFS
        bool GetDefTextFile(long dirUid, string fileName, out FileInfo fileInfo)
        {
            // fileInfo receives whatever the lookup returns, even when the result is false; true
            // needs the file present with contents captured.
            TextFileCollector textFileCollector = new TextFileCollector(fileName);
            textFileCollector.Product = HawkingDefProduct;
            long fileUid = textFileCollector.Collect(Db, FileCollect, dirUid);
            fileInfo = FileInfo.Lookup(Db, fileUid);
            return FsObject.IsPresent(fileInfo) && fileInfo.AreContentsCollected;
        }

        /// <summary>
        /// Parses a name=folder line: CurrentDefs=abc sets CurDefsDir to Dir\abc. Only the text
        /// between the first and second '=' is used as the folder.
        /// </summary>
        void SetDefDir(string line)
        {
            string[] tokens = line.Split(new char[] { '=' });
            try
            {
                // A failed conversion or lookup is swallowed and the line ignored; recognised
                // types other than CurrentDefs and LastDefs are not stored.
                SyvenorDefDirTbl.Type type = SdConvert.GetEnumItem<SyvenorDefDirTbl.Type>(tokens[0]);
                string dir = System.IO.Path.Combine(Dir.NativePath, tokens[1]);

                if (type == SyvenorDefDirTbl.Type.CurrentDefs)
                    CurDefsDir = DirectoryInfo.LookupByPath(Db, dir, SystemView.Live);
                else if (type == SyvenorDefDirTbl.Type.LastDefs)
                    LastDefsDir = DirectoryInfo.LookupByPath(Db, dir, SystemView.Live);
            }
            catch (Exception) { }
        }
        #endregion DEFINFO.DAT

        #region USAGE.DAT
        /// <summary>
        /// Reads usage.dat as sections: a [name] line makes Dir\name the current folder, and each
        /// later key=value line adds a usage for it under that key. For example, [abc] followed by
        /// P=1 records usage P for Dir\abc; lines before any header get a null folder.
        /// </summary>
        void ParseUsage()
        {
            DirectoryInfo dirInfo = null;
            FileInfo fileInfo = null;
            if (GetDefTextFile(Dir.UID, "usage.dat", out fileInfo))
            {
                UsageFile = fileInfo;
                try
                {
                    string usageString = TextFileCollector.GetFile(Db, UsageFile.UID, FsFiles.FormatType.AsIs);
                    string[] lines = usageString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in lines)
                    {
                        if (line.StartsWith("["))
                        {
                            // Removes every bracket in the line, not just the outer pair.
                            string usage = line.Replace("[", string.Empty);
                            usage = usage.Replace("]", string.Empty);
                            dirInfo = DirectoryInfo.LookupByPath(Db, System.IO.Path.Combine(Dir.NativePath, usage), SystemView.Live);
                        }
                        else if (line.Contains("=")) SetUsageDir(dirInfo, line);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        void SetUsageDir(DirectoryInfo defDir, string line)
        {
            string[] tokens = line.Split(new char[] { '=' });
            string prod = tokens.Length > 0 ? tokens[0] : line;
            _HawkingDefUsageList.Add(new HawkingDefUsage(this, defDir, prod));
        }
        #endregion USAGE.DAT

        #region SyvenorDef methods
        /// <summary>
        /// Matches on this Type and Dir.UID, so Dir must be set.
        /// </summary>
        bool IsCollected()
        {
            var sql = new Sql<SyvenorDefTbl>(Db);
            sql.Where.And(SyvenorDefTbl.DefTypeI, SqlWhere.Operator.Equal, (int)Type);
            sql.Where.And(SyvenorDefTbl.DirUidFK, SqlWhere.Operator.Equal, Dir.UID);
            return sql.IsRowsReturned();
        }
        #endregion SyvenorDef methods

        /// <summary>
        /// Looks up a PathExpansionMap value and replaces each %NAME% token in it with the value
        /// NAME holds in the same key. For example, %ROOT%\Defs becomes R\Defs when ROOT holds R. A
        /// lone % ends the loop; an exception returns whatever was built so far, or empty.
        /// </summary>
        string FromPathExpansionMap(string regValue, SystemView view)
        {
            string value = string.Empty;
            string s;
            string regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\Common Client\PathExpansionMap";

            try
            {
                // get value from reg
                StRegValue rv = StRegValue.CollectValueOf(Db, regPath, regValue, view);
                value = rv.ExpandedValue;

                // replace each %PATH% with value
                while (value.Contains("%"))
                {
                    int index1 = 0;
                    int index2 = 0;
                    index1 = value.IndexOf('%');
                    index2 = value.IndexOf('%', index1 + 1);

                    if (index2 == -1) break;

                    // s keeps both percent signs, so Replace swaps every copy of the whole token
                    // at once.
                    s = value.Substring(index1, index2 - index1 + 1);
                    rv = StRegValue.CollectValueOf(Db, regPath, s.Trim(new char[] { '%' }), view);
                    // The inserted text is scanned on the next pass, so tokens inside it are
                    // expanded too.
                    value = value.Replace(s, rv.ExpandedValue);
                }
            }
            catch (Exception) { }
            return value;
        }
    }
}
