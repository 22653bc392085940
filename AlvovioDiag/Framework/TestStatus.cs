/*
 * Reports one test's result as a silent Test_Status ping. The status name goes in Error, and the
 * product short name, item and value go in as parameters. SendPing only creates the object, and
 * the constructor sends it.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class TestStatus : Ping
    {        
        public static void SendPing(SdRptTbl.StatusType status, string productShortName, string item, string value)
        {
            new TestStatus(status, productShortName, item, value);
        }

        internal TestStatus(SdRptTbl.StatusType status, string productShortName, string item, string value)
            : base()
        {
            Module = "Test_Status";

            Error = status.ToString();

            ParameterList.Add(new Parameter("Product_Name", productShortName));
            ParameterList.Add(new Parameter("Item", item));
            ParameterList.Add(new Parameter("Value", value));

            SendSilentPing();
        }

    }
}
