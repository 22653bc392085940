/*
 * Collects the state of the endpoint client's services on this system through the services
 * collector, under this collector's name or a default.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class ScSepServices : Collector
    {
        public override SdCmdTbl.Status Run()
        {
            ScServices _services = new ScServices(SepServices.ForThisSystem);
            _services.DirectCmd(new ObjectName(this), Name ?? "ScSepServices", null);
            
            return SdCmdTbl.Status.Success;
        }
    }
}
