/*
 * Turns collected SMSMSE registry values into text product variables for the summary. Run walks
 * the script items and dispatches on each name to one handler, ignoring names it does not know.
 * Each handler looks up the stored registry value by the item's Uid, converts it (bool to Enabled
 * or Disabled, integer to text or an enum member name, file time to a UTC string) and writes one
 * SdProdVar under SMSMSE. Only AutoProtectStatus catches its own errors. An exception in any other
 * handler escapes to Run, which stops the loop, logs the message and returns Error, so items not
 * yet visited write no variable.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class SMSMSESummaryFormat : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status LocalStatus = SdCmdTbl.Status.NotDetermined;

            try
            {
                // Items are handled in the collection's enumeration order. Because an exception
                // ends the loop, that order decides which variables are written before a failure.
                foreach (ScriptItem scriptItem in ScriptItemList.Values)
                {
                    switch (scriptItem.Name)
                    {
                        case "AutoProtectStatus":
                            AutoProtectStatus(scriptItem);
                            break;
                        case "AutoProtectState":
                            AutoProtectState(scriptItem);
                            break;
                        case "ServiceStartTime":
                            ServiceStartTime(scriptItem);
                            break;
                        case "VDDate":
                            VDDate(scriptItem);
                            break;
                        case "VDRevision":
                            VDRevision(scriptItem);
                            break;
                        case "VDLastUpdate":
                            VDLastUpdate(scriptItem);
                            break;
                        case "VDCount":
                            VDCount(scriptItem);
                            break;
                        case "SPAEnabled":
                            SPAEnabled(scriptItem);
                            break;
                        case "SPALastUpdate":
                            SPALastUpdate(scriptItem);
                            break;
                    }
                }

                // Reached only when every item was handled without throwing.
                LocalStatus = SdCmdTbl.Status.Success;
            }
            catch (Exception Ex)
            {
                LocalStatus = SdCmdTbl.Status.Error;
                // The message goes to the debug log; the caller sees only the Error status.
                DebugLog.Current.Write(DebugLog.EntryType.Error,
					Ex.Message); 
            }

            return LocalStatus;
        }

        private void AutoProtectStatus(ScriptItem scriptItem)
        {
            try
            {
                StRegValue stoRegValue = StRegValue.Lookup(Db,
                    ((ScRegValue)scriptItem).Uid);

                if (stoRegValue.BoolValue)
                {
                    new SdProdVar("SMSMSE", "AutoProtectStatus", SdProdVarTbl.ValueType.Text, "Enabled").Write(Db);
                }
                else
                {
                    new SdProdVar("SMSMSE", "AutoProtectStatus", SdProdVarTbl.ValueType.Text, "Disabled").Write(Db);
                }
            }
            catch (Exception)
            {
                // A missing value or failed cast still yields a variable, written as No Data, and
                // the loop carries on.
                new SdProdVar("SMSMSE", "AutoProtectStatus", SdProdVarTbl.ValueType.Text, "No Data").Write(Db);
            }
        }

        private void AutoProtectState(ScriptItem scriptItem)
        {
            StRegValue stoRegValue = StRegValue.Lookup(Db,
                ((ScRegValue)scriptItem).Uid);
            // The integer is cast to APState and its member name is taken. Enum.GetName returns
            // null for a value with no matching member, and that null is what gets passed on.
            string autoProtectState = Enum.GetName(typeof(APState), (APState)stoRegValue.IntValue);

            new SdProdVar("SMSMSE", "AutoProtectState", SdProdVarTbl.ValueType.Text, autoProtectState).Write(Db);
        }

        private void ServiceStartTime(ScriptItem scriptItem)
        {
            System.DateTime localFileTime;
            StRegValue stoRegValue = StRegValue.Lookup(Db,
                ((ScRegValue)scriptItem).Uid);
            localFileTime = stoRegValue.FiletimeValue;
            // Converted to UTC, then formatted with the current culture's full date and time.
            new SdProdVar("SMSMSE", "ServiceStartTime", SdProdVarTbl.ValueType.Text,
                localFileTime.ToUniversalTime().ToString()).Write(Db);
        }

        private void VDDate(ScriptItem scriptItem)
        {
            System.DateTime localFileTime;
            StRegValue stoRegValue = StRegValue.Lookup(Db,
                ((ScRegValue)scriptItem).Uid);
            localFileTime = stoRegValue.FiletimeValue;
            // Only the date part is kept after converting to UTC, so a time near midnight can move
            // to the neighbouring day. For example, 00:30 local at UTC+2 becomes 22:30 on the
            // previous day.
            new SdProdVar("SMSMSE", "VDDate", SdProdVarTbl.ValueType.Text,
                localFileTime.ToUniversalTime().ToShortDateString()).Write(Db);
        }

        private void VDRevision(ScriptItem scriptItem)
        {
            int rev;
            StRegValue stoRegValue = StRegValue.Lookup(Db,
                ((ScRegValue)scriptItem).Uid);
            rev = stoRegValue.IntValue;
            new SdProdVar("SMSMSE", "VDRevision", SdProdVarTbl.ValueType.Text, rev.ToString()).Write(Db);
        }

        private void VDLastUpdate(ScriptItem scriptItem)
        {
            System.DateTime localFileTime;
            StRegValue stoRegValue = StRegValue.Lookup(Db,
                ((ScRegValue)scriptItem).Uid);
            localFileTime = stoRegValue.FiletimeValue;
            new SdProdVar("SMSMSE", "VDLastUpdate", SdProdVarTbl.ValueType.Text,
                localFileTime.ToUniversalTime().ToString()).Write(Db);
        }

        private void VDCount(ScriptItem scriptItem)
        {
            int count;
            StRegValue stoRegValue = StRegValue.Lookup(Db,
                ((ScRegValue)scriptItem).Uid);
            count = stoRegValue.IntValue;
            new SdProdVar("SMSMSE", "VDCount", SdProdVarTbl.ValueType.Text, count.ToString()).Write(Db);
        }

        private void SPAEnabled(ScriptItem scriptItem)
        {
            bool boolEnabled;
            // Unlike AutoProtectStatus, a lookup or cast failure here is not caught and stops
            // Run's loop.
            StRegValue stoRegValue = StRegValue.Lookup(Db,
                ((ScRegValue)scriptItem).Uid);
            boolEnabled = stoRegValue.BoolValue;
            if (boolEnabled == true)
            {
                new SdProdVar("SMSMSE", "SPAEnabled", SdProdVarTbl.ValueType.Text, "Enabled").Write(Db);
            }
            else
            {
                new SdProdVar("SMSMSE", "SPAEnabled", SdProdVarTbl.ValueType.Text, "Disabled").Write(Db);
            }
        }

        private void SPALastUpdate(ScriptItem scriptItem)
        {
            System.DateTime localFileTime;
            StRegValue stoRegValue = StRegValue.Lookup(Db,
                ((ScRegValue)scriptItem).Uid);
            localFileTime = stoRegValue.FiletimeValue;
            new SdProdVar("SMSMSE", "SPALastUpdate", SdProdVarTbl.ValueType.Text,
                localFileTime.ToUniversalTime().ToString()).Write(Db);
        }

    }
}
