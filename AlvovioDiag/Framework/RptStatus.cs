/*
 * Reports a report's final status as a silent ping. SendPing only constructs the object. The
 * constructor fills in the Report_Status module, puts the status name in Error, adds the product
 * and report id parameters, and sends the ping.
 */
namespace Alvovio.Diag.Framework
{
    public class RptStatus : Ping
    {        
        public static void SendPing(Alvovio.Diag.Tables.SdRptTbl.StatusType status, string productShortName, string rptGuid)
        {
            new RptStatus(status, productShortName, rptGuid);
        }

        internal RptStatus(Alvovio.Diag.Tables.SdRptTbl.StatusType status, string productShortName, string rptGuid)
            : base()
        {
            Module = "Report_Status";
            Error = status.ToString();

            ParameterList.Add(new Parameter("Product_Name", productShortName));
            ParameterList.Add(new Parameter("Rpt_Guid", rptGuid));

            SendSilentPing();
        }
    }
}
