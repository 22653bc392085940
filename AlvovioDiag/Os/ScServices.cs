using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// Collects only the listed services (and the services they depend on), for a product's
    /// service checks.
    /// </summary>
    public class ScServices : ScServicesAll
    {
        public ScServices(List<ScService> services)
        {
            GetServiceList = services;
        }
    }
}
