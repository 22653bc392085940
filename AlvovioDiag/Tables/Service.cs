using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One Windows service or driver as ScServicesAll stores it in ServiceTbl. Enum properties
    /// write their number to the integer column and their name to the matching text column.
    /// </summary>
    public class Service : TableRow<Service, ServiceTbl>
    {
        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.DisplayName_LTH)]
        public string DisplayName { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ServiceName_LTH)]
        public string ServiceName { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.StatusI, ServiceTbl.Fields.Status_LTHD)]
        public ServiceTbl.ServiceStatus ServiceStatus { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ServiceTypeI, ServiceTbl.Fields.ServiceType_LTHD)]
        public ServiceTbl.ServiceType ServiceType { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ServiceTypeBasicI, ServiceTbl.Fields.ServiceTypeBasic_LTHD)]
        public ServiceTbl.ServiceTypeBasic ServiceTypeBasic { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.StartModeI, ServiceTbl.Fields.StartMode_LTHD)]
        public ServiceTbl.ServiceStartMode ServiceStartMode { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.TagId)]
        public int TagId { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.LogonAs_LTH)]
        public string LogonAs { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ExitCode_LTH)]
        public int ExitCode { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ExitCodeSpecific_LTH)]
        public int ExitCodeSpecific { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ProcessId_LTH)]
        public int ProcessId { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ServiceFlag_LTH)]
        public int ServiceFlag { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.CanPauseAndContinue_LTH)]
        public bool CanPauseAndContinue { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.CanShutdown_LTH)]
        public bool CanShutdown { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.CanStop_LTH)]
        public bool CanStop { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.UsedBy_LTH)]
        public string UsedBy { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.DependOn_LTH)]
        public string DependOn { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ServiceBinaryFile)]
        public string ServiceBinaryFile { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ServiceFile)]
        public string ServiceFile { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.ServiceArg_LTHD)]
        public string ServiceArg { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.FileIdFK)]
        public long FileId { get; set; }

        [FieldProperty(typeof(ServiceTbl), ServiceTbl.Fields.NativePath)]
        public bool IsNativePath { get; set; }

        /// <summary>
        /// Finds a service by its service name. Like the other Lookup overloads without a default,
        /// it throws when no row matches.
        /// </summary>
        public static Service Lookup(Db db, string serviceName)
        {
            SqlWhere where = new SqlWhere();
            where.And(ServiceTbl.ServiceName_LTH, SqlWhere.Operator.Equal, serviceName);
            return Lookup(db, where);
        }
    }
}
