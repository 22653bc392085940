/*
 * Reads the client's current location from the CurLocation registry value in the native view and
 * stores it as EPClient.Policy.Location. When the value is absent the lookup gives null and an
 * empty string is stored. Run returns Error only if the lookup or the store throws.
 */
using System;
using System.Xml.XPath;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Products
{
    public class GetPolicyLocation : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status retStatus = SdCmdTbl.Status.Unknown;
            DbVar PolicyVariables = new DbVar(Db);
            string sLocation = string.Empty;

            try
            {
                // Check CurLocation in registry
                StRegValue LocationValue = StRegValue.LookupByPath(Db, new RegPath("HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\SMC"), "CurLocation", SystemView.Native);
                if (LocationValue != null)
                {
                    sLocation = LocationValue.Value;
                }

                // set the variable
                PolicyVariables.Set<string>("EPClient.Policy.Location", sLocation, Source);

                retStatus = SdCmdTbl.Status.Ok;
            }
            catch (Exception)
            {
                retStatus = SdCmdTbl.Status.Error;
            }

            return retStatus;
        }

    }

}
