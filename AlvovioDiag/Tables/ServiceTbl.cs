/*
 * Describes the columns of the ServiceTbl table and builds typed handles for them. The Fields enum
 * lists the columns in order and tags each one with a FieldType through FieldEnum. Each static
 * property pairs the table name with one Fields member to build a Field. The nested enums give
 * names to numeric codes for service status, type, basic type, start mode and exit code. ToString
 * supplies the table name.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class ServiceTbl : Table
    {
        /// <summary>
        /// Members have no explicit values, so each takes its position as its number: RowId is 0
        /// and DependOn_LTH is 26. Inserting or reordering a member shifts the numbers of every
        /// member after it.
        /// </summary>
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            [FieldEnum(FieldType.Boolean)]
            CanPauseAndContinue_LTH,

            [FieldEnum(FieldType.Boolean)]
            CanShutdown_LTH,

            [FieldEnum(FieldType.Boolean)]
            CanStop_LTH,

            [FieldEnum(FieldType.Text)]
            DisplayName_LTH,

			/// <summary>
			/// ServiceName_LTH and FileIdFK are the only columns in this enum that carry
			/// FieldIndex.Normal.
			/// </summary>
			[FieldEnum(FieldType.Text, FieldIndex.Normal)]
			ServiceName_LTH,

            [FieldEnum(FieldType.Integer)]
            StatusI,

            [FieldEnum(FieldType.Text)]
            Status_LTHD,

            [FieldEnum(FieldType.Integer)]
            ServiceTypeI,

            [FieldEnum(FieldType.Text)]
            ServiceType_LTHD,

            [FieldEnum(FieldType.Integer)]
            ServiceTypeBasicI,

            [FieldEnum(FieldType.Text)]
            ServiceTypeBasic_LTHD,

			[FieldEnum(FieldType.ForeignKey, FieldIndex.Normal)]
			FileIdFK,

			[FieldEnum(FieldType.Text)]
			ServiceBinaryFile,

			[FieldEnum(FieldType.Text)]
			ServiceFile,

			[FieldEnum(FieldType.Text)]
            ServiceArg_LTHD,

            [FieldEnum(FieldType.Boolean)]
            NativePath,

            [FieldEnum(FieldType.Integer)]
            StartModeI,

            [FieldEnum(FieldType.Text)]
            StartMode_LTHD,

            [FieldEnum(FieldType.Integer)]
            TagId,

            [FieldEnum(FieldType.Text)]
            LogonAs_LTH,

            [FieldEnum(FieldType.Integer)]
            ExitCode_LTH,

            [FieldEnum(FieldType.Integer)]
            ExitCodeSpecific_LTH,

            [FieldEnum(FieldType.Integer)]
            ProcessId_LTH,

            [FieldEnum(FieldType.Integer)]
            ServiceFlag_LTH,

            [FieldEnum(FieldType.Text)]
            UsedBy_LTH,

            [FieldEnum(FieldType.Text)]
            DependOn_LTH
        };

        /// <summary>
        /// Each named value except Unknown is a distinct single bit, so codes can be combined with
        /// bitwise OR. For example, 16 | 256 gives 272, which matches no member. Because the enum
        /// has no Flags attribute, Enum.ToString returns "272" for it.
        /// </summary>
        public enum ServiceType
        {
	        Unknown					= 0,
            KernelDriver			= 1,
            FileSystemDriver		= 2,
            Adapter					= 4,
            RecognizerDriver		= 8,
            Win32OwnProcess			= 16,
            Win32ShareProcess		= 32,
            InteractiveProcess		= 256,
            NotAvailable			= Unknown
        };

        /// <summary>
        /// Win32 is an alias of Service (1) and Driver is an alias of KernelDriver (2). A stored 1
        /// therefore cannot tell Service from Win32, and Enum.ToString may return either name.
        /// </summary>
        public enum ServiceTypeBasic
        {
            Unknown					= 0,
            Service					= 1,
            KernelDriver			= 2,
            FileSystemDriver		= 3,
            NotAvailable			= Unknown,
            Win32					= Service,
            Driver					= KernelDriver
        };

        /// <summary>
        /// Unknown, NotAvailable and NotFound all equal 0, so once a status is stored as a number
        /// these three cannot be told apart. The actual states run from Stopped (1) to Paused (7).
        /// </summary>
        public enum ServiceStatus
        {
	        Unknown		    		= 0,
            Stopped					= 1,
            StartPending			= 2,
            StopPending				= 3,
            Running					= 4,
            ContinuePending			= 5,
            PausePending			= 6,
            Paused					= 7,
            NotAvailable			= Unknown,
            NotFound				= Unknown
        };

        /// <summary>
        /// Values run from 0 to 4. Casting any other integer still succeeds in C# but yields an
        /// unnamed value.
        /// </summary>
        public enum ServiceStartMode
        {
			BootStart			= 0,
			SystemStart			= 1,
			AutoStart			= 2,
			DemandStart			= 3,
			Disabled			= 4
        };

        public enum ServiceExitCode
        {
			Ok = 0,
			NeverStarted = 1077
        };

        private const String _tableName = "ServiceTbl";

        /// <summary>
        /// Declared static and new, so it hides the inherited ToString by name.
        /// ServiceTbl.ToString() returns the table name, while a call through a Table or object
        /// reference still runs the inherited instance method.
        /// </summary>
        public static new String ToString()
        {
            return (_tableName);
        }			

        public Fields Columns { get; private set; }
        /// <summary>
        /// Each getter builds a new Field from the table name and one Fields member on every read,
        /// so two reads give two separate objects.
        /// </summary>
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field CanPauseAndContinue_LTH { get { return (new Field(_tableName, Fields.CanPauseAndContinue_LTH)); } }
        public static Field CanShutdown_LTH { get { return (new Field(_tableName, Fields.CanShutdown_LTH)); } }
        public static Field CanStop_LTH { get { return (new Field(_tableName, Fields.CanStop_LTH)); } }
        public static Field DisplayName_LTH { get { return (new Field(_tableName, Fields.DisplayName_LTH)); } }
        public static Field ServiceName_LTH { get { return (new Field(_tableName, Fields.ServiceName_LTH)); } }
        public static Field StatusI { get { return (new Field(_tableName, Fields.StatusI)); } }
        public static Field Status_LTHD { get { return (new Field(_tableName, Fields.Status_LTHD)); } }
        public static Field ServiceTypeI { get { return (new Field(_tableName, Fields.ServiceTypeI)); } }
        public static Field ServiceType_LTHD { get { return (new Field(_tableName, Fields.ServiceType_LTHD)); } }
        public static Field ServiceTypeBasicI { get { return (new Field(_tableName, Fields.ServiceTypeBasicI)); } }
        public static Field ServiceTypeBasic_LTHD { get { return (new Field(_tableName, Fields.ServiceTypeBasic_LTHD)); } }
        public static Field FileIdFK { get { return (new Field(_tableName, Fields.FileIdFK)); } }
        public static Field ServiceBinaryFile { get { return (new Field(_tableName, Fields.ServiceBinaryFile)); } }
        public static Field ServiceFile { get { return (new Field(_tableName, Fields.ServiceFile)); } }
        public static Field ServiceArg_LTHD { get { return (new Field(_tableName, Fields.ServiceArg_LTHD)); } }
        public static Field NativePath { get { return (new Field(_tableName, Fields.NativePath)); } }
        public static Field StartModeI { get { return (new Field(_tableName, Fields.StartModeI)); } }
        public static Field StartMode_LTHD { get { return (new Field(_tableName, Fields.StartMode_LTHD)); } }
        public static Field TagId { get { return (new Field(_tableName, Fields.TagId)); } }
        public static Field LogonAs_LTH { get { return (new Field(_tableName, Fields.LogonAs_LTH)); } }
        public static Field ExitCode_LTH { get { return (new Field(_tableName, Fields.ExitCode_LTH)); } }
        public static Field ExitCodeSpecific_LTH { get { return (new Field(_tableName, Fields.ExitCodeSpecific_LTH)); } }
        public static Field ProcessId_LTH { get { return (new Field(_tableName, Fields.ProcessId_LTH)); } }
        public static Field ServiceFlag_LTH { get { return (new Field(_tableName, Fields.ServiceFlag_LTH)); } }
        public static Field UsedBy_LTH { get { return (new Field(_tableName, Fields.UsedBy_LTH)); } }
        public static Field DependOn_LTH { get { return (new Field(_tableName, Fields.DependOn_LTH)); } }
    }
}
