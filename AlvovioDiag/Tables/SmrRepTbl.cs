using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for SmrRep rows: the reputation the reputation service gave a file, found by the
    /// file id or, for files with no row in FsFiles, by the MD5 hash.
    /// </summary>
    public class SmrRepTbl : Table
    {
        /// <summary>
        /// Reputation verdict. SmrFileRep.Reputation writes the service's score bands under the
        /// names Good (75 and up), InvalidSig (8 to 74), Bad (-14 to 7), Unknown (-19 to -15) and
        /// Undefined (-20 and below); SmrLpTest reads the same bands under the trust names, so the
        /// names of one band share a value.
        /// </summary>
        public enum RepType
        {
            NotEnough,
            SymentecTrusted,
            TrustSome,
            NoTrustSome,
            NoTrustMany,
            Good = SymentecTrusted,
            WhiteListFile = SymentecTrusted,
            InvalidSig = TrustSome,
            Bad = NotEnough,
            Unknown = NoTrustSome,
            Undefined = NoTrustMany,
        }

        /// <summary>
        /// How many computers have the file; Popular and Rare are the writer's names of Many and
        /// Few.
        /// </summary>
        public enum PrevalenceType
        {
            Unknown,
            Few,
            Many,
            Rare = Few,
            Popular = Many,
        }

        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            /// <summary>
            /// 0 for a reputation found by hash only.
            /// </summary>
            [FieldEnum(FieldType.ForeignKey, FieldIndex.Normal)]
            FileIdFK,

            [FieldEnum(FieldType.Text, FieldIndex.Normal)]
            MD5_LTH,

            /// <summary>
            /// Holds a RepType value, and Rep_LTHD its text.
            /// </summary>
            [FieldEnum(FieldType.Integer)]
            RepI,

            [FieldEnum(FieldType.Text)]
            Rep_LTHD,

            [FieldEnum(FieldType.Integer)]
            PrevalenceI,

            [FieldEnum(FieldType.Text)]
            Prevalence_LTHD,

            [FieldEnum(FieldType.DATE)]
            FirstSeen_LTH,
        };

        private const String _tableName = "SmrRepTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field FileIdFK { get { return (new Field(_tableName, Fields.FileIdFK)); } }
        public static Field MD5_LTH { get { return (new Field(_tableName, Fields.MD5_LTH)); } }
        public static Field RepI { get { return (new Field(_tableName, Fields.RepI)); } }
        public static Field Rep_LTHD { get { return (new Field(_tableName, Fields.Rep_LTHD)); } }
        public static Field PrevalenceI { get { return (new Field(_tableName, Fields.PrevalenceI)); } }
        public static Field Prevalence_LTHD { get { return (new Field(_tableName, Fields.Prevalence_LTHD)); } }
        public static Field FirstSeen_LTH { get { return (new Field(_tableName, Fields.FirstSeen_LTH)); } }
    }
}
