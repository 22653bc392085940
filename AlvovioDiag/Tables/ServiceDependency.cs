using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One link between two services, as ScServicesAll stores it.
    /// </summary>
    public class ServiceDependency : TableRow<ServiceDependency, ServiceDependencyTbl>
    {
        [FieldProperty(typeof(ServiceDependencyTbl), ServiceDependencyTbl.Fields.ServiceName_LTH)]
        public string ServiceName { get; set; }

        [FieldProperty(typeof(ServiceDependencyTbl), ServiceDependencyTbl.Fields.DependencyName_LTH)]
        public string DependencyName { get; set; }

        [FieldProperty(typeof(ServiceDependencyTbl), ServiceDependencyTbl.Fields.TypeI, ServiceDependencyTbl.Fields.Type_LTHD)]
        public ServiceDependencyTbl.Type DependencyType { get; set; }

        public ServiceDependency()
        {
        }

        public ServiceDependency(string serviceName, string dependencyName, ServiceDependencyTbl.Type dependencyType)
        {
            ServiceName = serviceName;
            DependencyName = dependencyName;
            DependencyType = dependencyType;
        }
    }
}
