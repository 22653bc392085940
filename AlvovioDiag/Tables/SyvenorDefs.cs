/*
 * Defines SyvenorDefTbl, which records definition sets by type against a directory key, a usage
 * key and a definition-info key, together with two row classes over that table. The two row
 * classes differ in which key they treat as the file reference. SyvenorDef2_for_MissingFiles
 * exposes DefInfoId as FileId and hands FsFiles the DefInfoIdFK column for its missing-file
 * lookup. SyvenorDef uses UsageId and UsageIdFK for files, and DirUidFK through FsDirectories for
 * directories. A string extension turns a Type into a resource key.
 */
using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Row view of SyvenorDefTbl used for missing file cross-checks, where the file key is the
    /// DefInfoIdFK column.
    /// </summary>
    public class SyvenorDef2_for_MissingFiles : TableRow<SyvenorDef2_for_MissingFiles, SyvenorDefTbl>, 
        IGetMissingFileXRef<SyvenorDef2_for_MissingFiles>
    {
        /// <summary>
        /// One property is backed by two columns here: the attribute names both the integer
        /// DefTypeI and the text DefType_LTH for DefType.
        /// </summary>
        [FieldProperty(typeof(SyvenorDefTbl), 
            SyvenorDefTbl.Fields.DefTypeI,
            SyvenorDefTbl.Fields.DefType_LTH)]
        public SyvenorDefTbl.Type DefType { get; set; }

        [FieldProperty(typeof(SyvenorDefTbl),
            SyvenorDefTbl.Fields.DirUidFK)]
        public long DirId{ get; set; }

        [FieldProperty(typeof(SyvenorDefTbl),
            SyvenorDefTbl.Fields.UsageIdFK)]
        public long UsageId { get; set; }

        [FieldProperty(typeof(SyvenorDefTbl),
            SyvenorDefTbl.Fields.DefInfoIdFK)]
        public long DefInfoId { get; set; }

        /// <summary>
        /// This read-only alias must stay on DefInfoId so that FileId agrees with the DefInfoIdFK
        /// column passed to the lookup below.
        /// </summary>
        public long FileId { get { return DefInfoId; } }

        /// <summary>
        /// The method uses none of this row's values, since the lookup is driven only by db and the
        /// column, so any instance can call it, a default one included.
        /// </summary>
        public ICollection<SyvenorDef2_for_MissingFiles> LookupMissingFileXRefList(Db db)
        {
            return FsFiles.GetMissingFileXRefs<SyvenorDef2_for_MissingFiles, SyvenorDefTbl>(
                db, SyvenorDefTbl.DefInfoIdFK);
        }
    }

    /// <summary>
    /// Main row view of SyvenorDefTbl, able to report missing files and missing directories.
    /// </summary>
    public class SyvenorDef : TableRow<SyvenorDef, SyvenorDefTbl>,
        IGetMissingFileXRef<SyvenorDef>, IGetMissingDirXRef<SyvenorDef>
    {
        [FieldProperty(typeof(SyvenorDefTbl), 
            SyvenorDefTbl.Fields.DefTypeI,
            SyvenorDefTbl.Fields.DefType_LTH)]
        public SyvenorDefTbl.Type DefType { get; set; }

        [FieldProperty(typeof(SyvenorDefTbl),
            SyvenorDefTbl.Fields.DirUidFK)]
        public long DirId { get; set; }

        [FieldProperty(typeof(SyvenorDefTbl),
            SyvenorDefTbl.Fields.UsageIdFK)]
        public long UsageId { get; set; }

        [FieldProperty(typeof(SyvenorDefTbl),
            SyvenorDefTbl.Fields.DefInfoIdFK)]
        public long DefInfoId { get; set; }

        /// <summary>
        /// Unlike SyvenorDef2_for_MissingFiles, this points at UsageId, so the two classes check
        /// different keys on the same table.
        /// </summary>
        public long FileId { get { return UsageId; } }

        /// <summary>
        /// Works like the other class's lookup but is keyed on UsageIdFK, matching FileId above.
        /// Changing one without the other would leave FileId and the queried column out of step.
        /// </summary>
        public ICollection<SyvenorDef> LookupMissingFileXRefList(Db db)
        {
            return FsFiles.GetMissingFileXRefs<SyvenorDef, SyvenorDefTbl>(
                db, SyvenorDefTbl.UsageIdFK);
        }

        /// <summary>
        /// The directory check goes through FsDirectories with DirUidFK, the column behind DirId,
        /// and like the file lookup it uses no instance state.
        /// </summary>
        public ICollection<SyvenorDef> LookupMissingDirXRefList(Db db)
        {
            return FsDirectories.GetMissingDirXRefs<SyvenorDef, SyvenorDefTbl>(
                db, SyvenorDefTbl.DirUidFK);
        }
    }

    public class SyvenorDefTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "SyvenorDefTbl";

        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums
           
        public enum Type
        {
            /// <summary>
            /// Members take their values by position, from SyvenorDataVirusDefs32 as 0 through
            /// EPClientNTPDefs as 11, so inserting a member shifts every later value.
            /// EPClientEFAVTDefs is a second name for 9.
            /// </summary>
            SyvenorDataVirusDefs32,
            EPClientAvengeDefs,
            EPClientVirusDefs,
            EPClientBASHDefs,
            EPClientSCDDefs,
            EPClientIPSDefs,
            EPClientIronRevocationDefs,
            EPClientIronSettingsDefs,
            EPClientIronWhiteListDefs,
            EPClientEfaVTDefs,
            EPClientSRTSPSettingsDefs,
            EPClientNTPDefs,
            EPClientEFAVTDefs = EPClientEfaVTDefs,
        }
        public enum Fields
        {
            [FieldEnum(FieldType.INTEGER)]
            DefTypeI,
            [FieldEnum(FieldType.TEXT)]
            DefType_LTH,
            [FieldEnum(FieldType.TEXT)]
            DefTypeIFK,
            [FieldEnum(FieldType.LONG)]
            DirUidFK,
            [FieldEnum(FieldType.LONG)]
            UsageIdFK,
            [FieldEnum(FieldType.LONG)]
            DefInfoIdFK
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field DefTypeI { get { return new Field(_tableName, Fields.DefTypeI); } }
        public static Field DefType_LTH { get { return new Field(_tableName, Fields.DefType_LTH); } }
        public static Field DefTypeIFK { get { return new Field(_tableName, Fields.DefTypeIFK); } }
        public static Field DirUidFK { get { return new Field(_tableName, Fields.DirUidFK); } }
        public static Field UsageIdFK { get { return new Field(_tableName, Fields.UsageIdFK); } }
        public static Field DefInfoIdFK { get { return new Field(_tableName, Fields.DefInfoIdFK); } }
    }

    /// <summary>
    /// This is just a handy place for string extension methods related to the SyvenorDefTbl.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Builds a resource key from the enum name, e.g. EPClientNTPDefs gives
        /// "SyvenorDefType_EPClientNTPDefs_LT".
        /// </summary>
        public static string ToLTString(this SyvenorDefTbl.Type type)
        {
            // Enum.IsDefined rejects any value outside 0 to 11, so (Type)99 gives
            // "SyvenorDefType_Unknown_LT". Value 9 has two names, and .NET does not fix which one
            // the concatenation prints.
            if (Enum.IsDefined(typeof(SyvenorDefTbl.Type), type))
                return "SyvenorDefType_" + type + "_LT";
            else
                return "SyvenorDefType_Unknown_LT";
        }
    }
}
