using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row for each script command that ran: its source, start and end time, and run status
    /// as a number and as a language key.
    /// </summary>
    public class SdCmdTbl : Table
    {
        private const String _tableName = "SdCmdTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Status of a script command. Ready means not worked out yet, Running and Duplicate are
        /// what ScriptCmd decides before Run, the others are what Run and Done end with. Names that
        /// mean the same status share its value.
        /// </summary>
        public enum Status
        {
            Ready = 0,
            WaitingToRun = Ready,
            NotProcessed = Ready,

            Running,
            InProgress = Running,

            Success,
            Ok = Success,
            Completed = Success,
            Succeeded = Success,
            Done = Success,
            Complete = Success,
            Successful = Success,
            PASS = Success,
            Ran = Success,
            Collected = Success,
            CollectFinished = Success,
            ScSuccess = Success,
            DataFormatterOk = Success,
            e_Complete = Success,
            ScanCmd = Success,
            AddNewProperties = Success,

            Warning,
            CollectedWithErrors = Warning,

            Error,
            Failed = Error,
            Failure = Error,
            Fail = Error,
            RanError = Error,
            DataFormatterFail = Error,
            ScError = Error,
            eSCfail = Error,
            ExecutionFailure = Error,
            CollectorError = Error,
            InvalidParam = Error,

            Exception,
            DataFormatterException = Exception,
            ScExceptionOccurred = Exception,

            Unsupported,
            NotApplicable = Unsupported,

            NotPresent,
            NotFound = NotPresent,
            ItemMissing = NotPresent,
            SAV_NotInstalled = NotPresent,

            Unknown,
            NotDetermined = Unknown,

            Skipped,
            EvaluatedFalse = Skipped,

            Cancel,

            Duplicate,
            Dup = Duplicate,

            BadXml
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 Source_LTH,
            [FieldEnum(FieldType.INT)]
                 RunStatusI,
            [FieldEnum(FieldType.STR)]
                 RunStatus_LTH,
            [FieldEnum(FieldType.DATE)]
                 StartTime_LTH,
            [FieldEnum(FieldType.DATE)]
                 EndTime_LTH
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field Source_LTH { get { return new Field(_tableName, Fields.Source_LTH); } }
        public static Field RunStatusI { get { return new Field(_tableName, Fields.RunStatusI); } }
        public static Field RunStatus_LTH { get { return new Field(_tableName, Fields.RunStatus_LTH); } }
        public static Field StartTime_LTH { get { return new Field(_tableName, Fields.StartTime_LTH); } }
        public static Field EndTime_LTH { get { return new Field(_tableName, Fields.EndTime_LTH); } }

        public SdCmdTbl()
        {
        }
    }
}
