using System;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Data Formatter to check if machine is affected by error 74
    /// </summary>
    public class Error74 : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            // Stays Fail only if an exception is thrown outside the try; normal paths set Ok or
            // Exception.
            SdCmdTbl.Status status = SdCmdTbl.Status.DataFormatterFail;

            // Name of the product setting written to the database
            string keyName = "EPClient.Error74";

            // Display only when Error 74 is found in registery
            SdProdSettingTbl.State state = SdProdSettingTbl.State.None;

            // Initialize Registry Collector used to determine if machine regsitry is updated
            // Not a part of Error 74 Detection
            Os.RegistryCollector keyCollector = new Os.RegistryCollector(Db);

            try
            {
                // Read from the 64-bit registry view, unlike the Sylink values, which use the
                // 32-bit view.
                var error74 = Os.StRegValue.LookupByPath(Db,
                                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\AV\Storages\SymHeurProcessProtection\RealTimeScan",
                                    "Error", Framework.SystemView.X64);

                // Product setting indicating a server or 64 bit OS
                SdProdSettingTbl.State servOrsixtyfour = SdProdSetting.Get<SdProdSettingTbl.State>(Db, "EPClient.ServerOr64");

                // Check for Server or 64 reg flag indicating server or 64 bit OS
                // We will show the error only when we have error 74 set on 64 bit OS's
                if ((Os.StRegValue.IsPresent(error74)) && error74.Value.Equals("74") && servOrsixtyfour == SdProdSettingTbl.State.True)
                {
                    state = SdProdSettingTbl.State.Error;
                }
                else
                {
                    // True means "not affected"; None is written only if an exception occurs
                    // before state is set.
                    state = SdProdSettingTbl.State.True;
                }
                status = SdCmdTbl.Status.DataFormatterOk;
            }
            catch (Exception) { status = SdCmdTbl.Status.DataFormatterException; }

            // Written on every path, including after an exception, so the setting always exists.
            var prodSetting = new SdProdSetting(keyName, state, "EPClient");
            prodSetting.Write(Db);
            return status;
        }
    }
}
