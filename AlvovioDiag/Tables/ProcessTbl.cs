using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per running process, as ScProcessAll records it. FileIdFK links the process to the
    /// row of its image file; it stays unset for a 64-bit process until the native helper reports the
    /// image path.
    /// </summary>
    public class ProcessTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            ProcessID_LTH,

            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            ProcessName_LTH,

            [FieldEnum(FieldType.fstring)]
            MainWindowTitle_LTH,

            /// <summary>
            /// Holds a System.Diagnostics.ProcessPriorityClass value; PriorityClass_LTHD is its name.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            PriorityClassI,

            [FieldEnum(FieldType.fstring)]
            PriorityClass_LTHD,

            [FieldEnum(FieldType.fint32)]
            HandleCount_LTH,

            [FieldEnum(FieldType.fint32)]
            ModuleCount_LTH,

            [FieldEnum(FieldType.fint32)]
            ThreadCount_LTH,

            [FieldEnum(FieldType.fint32)]
            MaxWorkingSet_LTH,

            [FieldEnum(FieldType.fint32)]
            MinWorkingSet_LTH,

            [FieldEnum(FieldType.fint64)]
            NonpagedSystemMemorySize64_LTH,

            [FieldEnum(FieldType.fint64)]
            PagedMemorySize64_LTH,

            [FieldEnum(FieldType.fint64)]
            PagedSystemMemorySize64_LTH,

            [FieldEnum(FieldType.fint64)]
            PeakPagedMemorySize64_LTH,

            [FieldEnum(FieldType.fint64)]
            PeakVirtualMemorySize64_LTH,

            [FieldEnum(FieldType.fint64)]
            PeakWorkingSet64_LTH,

            [FieldEnum(FieldType.fint64)]
            PrivateMemorySize64_LTH,

            [FieldEnum(FieldType.fint64)]
            VirtualMemorySize64_LTH,

            [FieldEnum(FieldType.fint64)]
            WorkingSet64_LTH,

            /// <summary>
            /// The affinity bit mask; ProcessorAffinity_LTH lists the same CPUs as text, such as "1, 2, 4".
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            ProcessorAffinityI,

            [FieldEnum(FieldType.fstring)]
            ProcessorAffinity_LTH,

            [FieldEnum(FieldType.fbool)]
            UIResponding_LTH,

            [FieldEnum(FieldType.fint32)]
            SessionId_LTH,

            [FieldEnum(FieldType.fdatetime)]
            StartTime_LTH,

            [FieldEnum(FieldType.fint64)]
            TotalProcessorTimeSecs_LTH,

            [FieldEnum(FieldType.fint64)]
            PrivilegedProcessorTimeSecs_LTH,

            [FieldEnum(FieldType.fint64)]
            UserProcessorTimeSecs_LTH,

            /// <summary>
            /// 32 or 64, the bitness of the process.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            Bit_LTH,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            FileIdFK
        };

        private const String _tableName = "ProcessTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ProcessID_LTH { get { return (new Field(_tableName, Fields.ProcessID_LTH)); } }
        public static Field ProcessName_LTH { get { return (new Field(_tableName, Fields.ProcessName_LTH)); } }
        public static Field MainWindowTitle_LTH { get { return (new Field(_tableName, Fields.MainWindowTitle_LTH)); } }
        public static Field PriorityClassI { get { return (new Field(_tableName, Fields.PriorityClassI)); } }
        public static Field PriorityClass_LTHD { get { return (new Field(_tableName, Fields.PriorityClass_LTHD)); } }
        public static Field HandleCount_LTH { get { return (new Field(_tableName, Fields.HandleCount_LTH)); } }
        public static Field ModuleCount_LTH { get { return (new Field(_tableName, Fields.ModuleCount_LTH)); } }
        public static Field ThreadCount_LTH { get { return (new Field(_tableName, Fields.ThreadCount_LTH)); } }
        public static Field MaxWorkingSet_LTH { get { return (new Field(_tableName, Fields.MaxWorkingSet_LTH)); } }
        public static Field MinWorkingSet_LTH { get { return (new Field(_tableName, Fields.MinWorkingSet_LTH)); } }
        public static Field NonpagedSystemMemorySize64_LTH { get { return (new Field(_tableName, Fields.NonpagedSystemMemorySize64_LTH)); } }
        public static Field PagedMemorySize64_LTH { get { return (new Field(_tableName, Fields.PagedMemorySize64_LTH)); } }
        public static Field PagedSystemMemorySize64_LTH { get { return (new Field(_tableName, Fields.PagedSystemMemorySize64_LTH)); } }
        public static Field PeakPagedMemorySize64_LTH { get { return (new Field(_tableName, Fields.PeakPagedMemorySize64_LTH)); } }
        public static Field PeakVirtualMemorySize64_LTH { get { return (new Field(_tableName, Fields.PeakVirtualMemorySize64_LTH)); } }
        public static Field PeakWorkingSet64_LTH { get { return (new Field(_tableName, Fields.PeakWorkingSet64_LTH)); } }
        public static Field PrivateMemorySize64_LTH { get { return (new Field(_tableName, Fields.PrivateMemorySize64_LTH)); } }
        public static Field VirtualMemorySize64_LTH { get { return (new Field(_tableName, Fields.VirtualMemorySize64_LTH)); } }
        public static Field WorkingSet64_LTH { get { return (new Field(_tableName, Fields.WorkingSet64_LTH)); } }
        public static Field ProcessorAffinityI { get { return (new Field(_tableName, Fields.ProcessorAffinityI)); } }
        public static Field ProcessorAffinity_LTH { get { return (new Field(_tableName, Fields.ProcessorAffinity_LTH)); } }
        public static Field UIResponding_LTH { get { return (new Field(_tableName, Fields.UIResponding_LTH)); } }
        public static Field SessionId_LTH { get { return (new Field(_tableName, Fields.SessionId_LTH)); } }
        public static Field StartTime_LTH { get { return (new Field(_tableName, Fields.StartTime_LTH)); } }
        public static Field TotalProcessorTimeSecs_LTH { get { return (new Field(_tableName, Fields.TotalProcessorTimeSecs_LTH)); } }
        public static Field PrivilegedProcessorTimeSecs_LTH { get { return (new Field(_tableName, Fields.PrivilegedProcessorTimeSecs_LTH)); } }
        public static Field UserProcessorTimeSecs_LTH { get { return (new Field(_tableName, Fields.UserProcessorTimeSecs_LTH)); } }
        public static Field Bit_LTH { get { return (new Field(_tableName, Fields.Bit_LTH)); } }
        public static Field FileIdFK { get { return (new Field(_tableName, Fields.FileIdFK)); } }
    }
}
