using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class ScConsoleServices : Collector
    {
        /// <summary>
        /// Collects the product's service list for this system through the shared services
        /// collector, named after this collector when it has a name.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            ScServices scSce = new ScServices(EPConsoleServices.ForThisSystem);
            scSce.DirectCmd(new ObjectName(this), ((Name != null) ? Name : "ScConsoleServices"));

            return SdCmdTbl.Status.Ok;
        }

    }
}
