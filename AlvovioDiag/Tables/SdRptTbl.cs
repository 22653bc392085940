using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row for each report written by Rpt.Write. The report's info and tests are stored
    /// through SdVarClass and SdRow.
    /// </summary>
    public class SdRptTbl : Table
    {
        private const String _tableName = "SdRptTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Status of a report, a test or a test row. The values run from least to most severe,
        /// so UpdateStatus keeps the higher one and a descending sort lists the worst first.
        /// Names that mean the same status share its value. All is not a status: it stands for
        /// every status, e.g. in tab filters and in a title used whatever the status is.
        /// </summary>
        public enum StatusType
        {
            /// <summary>A test row or result given no status; sections never copy it.</summary>
            Undefined = -1,

            /// <summary>A report nothing has been added to yet; it counts as OK when done.</summary>
            NoData = 0,
            Progress = NoData,

            /// <summary>Data could not be read; a report still here counts as OK when done.</summary>
            NotAccessed,

            /// <summary>Collected data only, not a result; sections never copy it.</summary>
            Collect,

            /// <summary>A result that is kept but not shown on its own.</summary>
            Hidden,

            /// <summary>The result could not be worked out.</summary>
            Unknown,
            None = Unknown,
            NotCollected = Unknown,
            Missing = Unknown,
            Talk = Unknown,
            BUG = Unknown,

            Skipped,
            SkipWithoutPass = Skipped,
            Na = Skipped,
            Not_Applicable = Skipped,
            Cancel = Skipped,

            SkipWithPass,

            Ok,
            OK = Ok,
            Pass = Ok,
            PASS = Ok,
            Good = Ok,
            Success = Ok,
            Normal = Ok,
            Safe = Ok,
            e_StatusOkay = Ok,
            Checked = Ok,

            /// <summary>Set by a health check when the configuration is right.</summary>
            ConfigOk,

            Info,
            INFO = Info,
            Informational = Info,
            Information = Info,
            Value = Info,
            Debug = Info,
            Debug1 = Info,
            Diag = Info,
            OffonInfo = Info,
            e_StatusCritToInfo = Info,
            Found = Info,

            Warning,
            Warn = Warning,
            PotentialIssue = Warning,
            e_StatusWarn = Warning,
            Yellow = Warning,
            PASS_WARNING = Warning,
            Advisory = Warning,
            ReadError = Warning,

            Error,
            Fail = Error,
            Failure = Error,
            Critical = Error,
            CriticalError = Error,
            Bad = Error,
            Broken = Error,
            Red = Error,
            Problem = Error,
            Risk = Error,
            FoundProblem = Error,

            /// <summary>The report itself failed; no report row is written for it.</summary>
            Exception,
            GenError = Exception,

            All,
            NotSet = All
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 Source,
            [FieldEnum(FieldType.STR)]
                 Title,
            [FieldEnum(FieldType.STR)]
                 ShortName,
            [FieldEnum(FieldType.STR, FieldIndex.MULTIPLE)]
                 ForProductFK,
            [FieldEnum(FieldType.INT, FieldIndex.MULTIPLE)]
                 CategoryI,
            [FieldEnum(FieldType.STR)]
                 Category_LT,
            [FieldEnum(FieldType.INT, FieldIndex.MULTIPLE)]
                 StatusI,
            [FieldEnum(FieldType.STR)]
                 Status_LT,
            [FieldEnum(FieldType.LONG)]
                 RptInfoRowIdFK
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }
        public static Field Title { get { return new Field(_tableName, Fields.Title); } }
        public static Field ShortName { get { return new Field(_tableName, Fields.ShortName); } }
        public static Field ForProductFK { get { return new Field(_tableName, Fields.ForProductFK); } }
        public static Field CategoryI { get { return new Field(_tableName, Fields.CategoryI); } }
        public static Field Category_LT { get { return new Field(_tableName, Fields.Category_LT); } }
        public static Field StatusI { get { return new Field(_tableName, Fields.StatusI); } }
        public static Field Status_LT { get { return new Field(_tableName, Fields.Status_LT); } }
        public static Field RptInfoRowIdFK { get { return new Field(_tableName, Fields.RptInfoRowIdFK); } }

        public SdRptTbl()
        {
        }

        /// <summary>
        /// Keeps the worse of the two statuses, the one further down StatusType.
        /// </summary>
        public static StatusType UpdateStatus(StatusType status, StatusType newStatus)
        {
            return (newStatus > status) ? newStatus : status;
        }

        /// <summary>
        /// Name of the 32 pixel icon image shown for a status, or an empty string for a status
        /// that has no icon.
        /// </summary>
        public static string MapStatusToIcon(StatusType status)
        {
            switch (status)
            {
                case StatusType.Error:
                case StatusType.Exception:
                    return "Status_Update_Critical32.gif";
                case StatusType.Warning:
                    return "Status_Update_Warning32.gif";
                case StatusType.Unknown:
                case StatusType.NoData:
                    return "Status_Update_Unknown32.png";
                case StatusType.Ok:
                case StatusType.ConfigOk:
                case StatusType.SkipWithPass:
                    return "Status_Update_Success32.gif";
                case StatusType.Info:
                    return "Info.ico";
                default:
                    return string.Empty;
            }
        }
    }
}
