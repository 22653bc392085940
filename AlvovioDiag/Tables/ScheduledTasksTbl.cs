using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per task of the Task Scheduler, with the values the scheduler reports as text.
    /// </summary>
    public class ScheduledTasksTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            TaskName_LTH,

            [FieldEnum(FieldType.fstring)]
            Status_LTH,

            [FieldEnum(FieldType.fstring)]
            State_LTH,

            [FieldEnum(FieldType.fstring)]
            NextRunTime_LTH,

            [FieldEnum(FieldType.fstring)]
            LastRunTime_LTH,

            [FieldEnum(FieldType.fstring)]
            LastResult_LTH,

            [FieldEnum(FieldType.fstring)]
            Author_LTH,

            [FieldEnum(FieldType.fstring)]
            TaskToRun_LTH,

            [FieldEnum(FieldType.fstring)]
            RunAsUser_LTH
        };

        private const String _tableName = "ScheduledTasksTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field TaskName_LTH { get { return (new Field(_tableName, Fields.TaskName_LTH)); } }
        public static Field Status_LTH { get { return (new Field(_tableName, Fields.Status_LTH)); } }
        public static Field State_LTH { get { return (new Field(_tableName, Fields.State_LTH)); } }
        public static Field NextRunTime_LTH { get { return (new Field(_tableName, Fields.NextRunTime_LTH)); } }
        public static Field LastRunTime_LTH { get { return (new Field(_tableName, Fields.LastRunTime_LTH)); } }
        public static Field LastResult_LTH { get { return (new Field(_tableName, Fields.LastResult_LTH)); } }
        public static Field Author_LTH { get { return (new Field(_tableName, Fields.Author_LTH)); } }
        public static Field TaskToRun_LTH { get { return (new Field(_tableName, Fields.TaskToRun_LTH)); } }
        public static Field RunAsUser_LTH { get { return (new Field(_tableName, Fields.RunAsUser_LTH)); } }
    }
}
