using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per thread of a collected process. ProcessIDFK holds the process id of the ProcessTbl
    /// row.
    /// </summary>
    public class ProcessThreadTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            ProcessIDFK,

            [FieldEnum(FieldType.fint32)]
            ThreadID_LTH,

            [FieldEnum(FieldType.fint32)]
            BasePriority_LTH,

            [FieldEnum(FieldType.fint32)]
            CurrentPriority_LTH,

            /// <summary>
            /// Holds a System.Diagnostics.ThreadState value; ThreadState_LTHD is its text.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            ThreadStateI,

            [FieldEnum(FieldType.fstring)]
            ThreadState_LTHD,

            /// <summary>
            /// Only filled for a waiting thread.
            /// </summary>
            [FieldEnum(FieldType.fstring)]
            WaitReason_LTHD,

            [FieldEnum(FieldType.fdatetime)]
            StartTime_LTH,

            [FieldEnum(FieldType.fint64)]
            TotalProcessorTimeSecs_LTH
        };

        private const String _tableName = "ProcessThreadTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ProcessIDFK { get { return (new Field(_tableName, Fields.ProcessIDFK)); } }
        public static Field ThreadID_LTH { get { return (new Field(_tableName, Fields.ThreadID_LTH)); } }
        public static Field BasePriority_LTH { get { return (new Field(_tableName, Fields.BasePriority_LTH)); } }
        public static Field CurrentPriority_LTH { get { return (new Field(_tableName, Fields.CurrentPriority_LTH)); } }
        public static Field ThreadStateI { get { return (new Field(_tableName, Fields.ThreadStateI)); } }
        public static Field ThreadState_LTHD { get { return (new Field(_tableName, Fields.ThreadState_LTHD)); } }
        public static Field WaitReason_LTHD { get { return (new Field(_tableName, Fields.WaitReason_LTHD)); } }
        public static Field StartTime_LTH { get { return (new Field(_tableName, Fields.StartTime_LTH)); } }
        public static Field TotalProcessorTimeSecs_LTH { get { return (new Field(_tableName, Fields.TotalProcessorTimeSecs_LTH)); } }
    }
}
