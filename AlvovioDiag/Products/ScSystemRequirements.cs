/*
 * A collector whose Run does nothing and always returns Success.
 */
using Alvovio.Diag.Framework;


namespace Alvovio.Diag.Products
{
    public class ScSystemRequirements : Collector
    {
        public override Tables.SdCmdTbl.Status Run()
        {
            return Tables.SdCmdTbl.Status.Success;
        }
    }
}
