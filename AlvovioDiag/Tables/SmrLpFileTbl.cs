/*
 * Declares the columns of SmrLpFileTbl, the status scales that SmrLpFile and SmrFile use, and a
 * static Field handle for each column. StatusType and StatusSourceType give many names to a few
 * numbers, and the integer columns StatusI and SourceStatusI hold only those numbers. FileIdFK is
 * the one column marked FieldIndex.Unique, and SmrLpFile looks rows up by it.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SmrLpFileTbl : Table
    {
        /// <summary>
        /// Twenty-two names share six values, 0 to 5. For example, Infected, Trusted and New all
        /// equal Good (2), so a stored 2 reads back as one value, and Enum.ToString may return any
        /// of those names.
        /// </summary>
        public enum StatusType
        {
            NotTested = 0,
            WaitingRep = 1,
            Good = 2,
            Investigate = 3,
            Bad = 4,
            Submit = 5,
            NoReputation = WaitingRep,
            NeedRep = WaitingRep,
            Infected = Good,
            Trusted = Good,
            New = Good,
            LowRiskUnknown = Investigate,
            Unverified = Investigate,
            Modified = Investigate,
            Malware = Bad,
            Suspicious = Bad,
            Untrusted = Bad,
            Flagged = Bad,
            HighRiskUnknown = Submit,
            Submitted = Submit,
            ModifiedCopy = Submit,
            Attention = Submit
        }

        /// <summary>
        /// File is an alias of Signature (1) and Calculated is an alias of LpaTests (3), so there
        /// are only four distinct values.
        /// </summary>
        public enum StatusSourceType
        {
            None = 0,
            Signature = 1,
            Reputation = 2,
            LpaTests = 3,
            File = Signature,
            Calculated = LpaTests
        }

        /// <summary>
        /// Members are numbered by order, from RowId at 0 to Score_LTH at 9.
        /// </summary>
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            [FieldEnum(FieldType.ForeignKey, FieldIndex.Unique)]
            FileIdFK,

            /// <summary>
            /// Unlike FileIdFK, SmrRepIdFK has no index option. SmrLpFile.Update is the shown
            /// method that writes it.
            /// </summary>
            [FieldEnum(FieldType.ForeignKey)]
            SmrRepIdFK,

            [FieldEnum(FieldType.Text)]
            FileName_LTH,
           
            [FieldEnum(FieldType.Integer)]
            FileTypeI,
           
            [FieldEnum(FieldType.Integer)]
            StatusI,

            [FieldEnum(FieldType.Text)]
            Status_LTHD,

            [FieldEnum(FieldType.Integer)]
            SourceStatusI,

            [FieldEnum(FieldType.Text)]
            SourceStatus_LTHD,

            [FieldEnum(FieldType.Integer)]
            Score_LTH
        };


        private const String _tableName = "SmrLpFileTbl";

        /// <summary>
        /// Static and new; SmrLpFile.LookupListSorted calls it by class name to get the table name
        /// for Sql.
        /// </summary>
        public static new String ToString()
        {
            return (_tableName);
        }			

        public Fields Columns { get; private set; }
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field FileIdFK { get { return (new Field(_tableName, Fields.FileIdFK)); } }
        public static Field SmrRepIdFK { get { return (new Field(_tableName, Fields.SmrRepIdFK)); } }
        public static Field FileName_LTH { get { return (new Field(_tableName, Fields.FileName_LTH)); } }
        public static Field FileTypeI { get { return (new Field(_tableName, Fields.FileTypeI)); } }
        public static Field StatusI { get { return (new Field(_tableName, Fields.StatusI)); } }
        public static Field Status_LTHD { get { return (new Field(_tableName, Fields.Status_LTHD)); } }
        public static Field SourceStatusI { get { return (new Field(_tableName, Fields.SourceStatusI)); } }
        public static Field SourceStatus_LTHD { get { return (new Field(_tableName, Fields.SourceStatus_LTHD)); } }
        public static Field Score_LTH { get { return (new Field(_tableName, Fields.Score_LTH)); } }
   }
}
