using System;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Provides definition dates for Virus Definitions, PTP Definitions and NTP IPS Definitions
    /// Definition dates are written to the database
    /// </summary>
    public class GetDefinitionDates : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status status = SdCmdTbl.Status.DataFormatterFail;

            // Display name, script item name, registry key name
            string[,] definitions = new string[,]
            {
                { "Virus Definitions 11.x", "SRTSP11x", "SRTSP" },
                { "PTP Definitions 32 bit", "CurrentSequenceNum32", "CurrentSequenceNum" },
                { "PTP Definitions 64 bit", "CurrentSequenceNum64", "CurrentSequenceNum" },
                { "NTP IPS Definitions", "cndcIps", "cndcIps" },
                { "Virus Definitions 12.1.x", "SRTSP12x", "SRTSP" },
                { "Proactive Threat Protection", "BASH", "BASH" },
                { "Intrusion Prevention", "Internet Security", "Internet Security" },
                { "Insight", "ccSubSDK_SCD", "ccSubSDK_SCD" },
                { "Insight", "IronRevocation", "IronRevocation" },
                { "Insight", "IronSettings", "IronSettings" },
                { "Insight", "IronWhitelist", "IronWhitelist" },
                { "Extended File Attributes", "SymEFA", "SymEFA" },
                { "SRT SP Settings", "SRTSPSettings", "SRTSPSettings" },
            };

            EPClientDefinitionDates dates = new EPClientDefinitionDates();

            for (int i = 0; i < definitions.GetLength(0); i++)
            {
                // Each row has its own try, so one bad value skips only that definition.
                try
                {
                    // Does script have the definition as key?
                    Framework.ScriptItem item;
                    if (ScriptItemList.TryGetValue(definitions[i, 1], out item))
                    {
                        // Throws if the item is not a ScRegValue; the catch then skips the row.
                        long uid = (item as ScRegValue).Uid;

                        StRegValue regDefDate = StRegValue.Lookup(Db, uid);

                        // Check if definition is missing registry value
                        if (regDefDate.Error == Framework.Win.WinError.Success)
                        {
                            // Date value is the last part of the registry value
                            int start = regDefDate.Value.LastIndexOf('\\');
                            string dtValue = regDefDate.Value.Substring(start + 1);

                            // PTP Definitions are missing the century
                            if (definitions[i, 0].StartsWith("PTP Definitions"))
                            {
                                // Adds the century and a dot before the last three characters; for
                                // example, "150312001" becomes "20150312.001".
                                dtValue = "20" + dtValue.Insert(dtValue.Length - 3, ".");
                            }

                            dates.DefinitionDatesList.Add(new DefinitionDate(definitions[i, 0], definitions[i, 2], dtValue));
                        }
                    }
                }
                catch { }
            }

            // Having no dates at all is reported as an exception status, but the empty table is
            // still written.
            if (dates.DefinitionDatesList.Count > 0)
            {
                status = SdCmdTbl.Status.DataFormatterOk;
            }
            else
            {
                status = SdCmdTbl.Status.DataFormatterException;
            }

            // Write table header, definition names, definition dates
            dates.Write(Db);

            return status;
        }
    }
}
