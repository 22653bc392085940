/*
 * Parses the Sylink CommunicationStatus registry value, a colon-separated string, into three
 * database variables: last successful connection, last attempted connection and connection status.
 * Each time is a count of seconds since the Unix epoch and is paired with the server and port
 * fields that follow it. A missing value stores Unknown in all three variables. Too few fields or
 * a non-numeric time throws and yields DataFormatterException, possibly after some variables were
 * already set.
 */
using System;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Communication status read from the Sylink registry value on the client
    /// </summary> 
    public class GetCommCommunicationStatus : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status status = SdCmdTbl.Status.DataFormatterFail;

            DbVar dbVar = new DbVar(Db);
            try
            {
                // read value from registry
                StRegValue regComStatus = StRegValue.LookupByPath(Db, 
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\Sylink",
                    "CommunicationStatus", Framework.SystemView.X32);

                if (regComStatus != null)
                {
                    // Expects at least nine fields: 0 to 2 hold the last success time, server and
                    // port, 3 to 5 the same for the last attempt, and 6 to 8 two return codes and
                    // an extra value.
                    string[] communicationStats = regComStatus.Value.Split(':');
                    string lastSuccConnInfo = "Time: ";
                    DateTime lastSuccConnTime = new DateTime(1970, 1, 1);
                    // The field is read as Unix-epoch seconds, so a value of 86400 yields midnight
                    // one day after the epoch.
                    lastSuccConnTime = lastSuccConnTime.AddSeconds(Convert.ToDouble(communicationStats[0]));
                    
                    // Concatenation formats the DateTime with the current culture.
                    lastSuccConnInfo += lastSuccConnTime;
                    lastSuccConnInfo += "\nServer: " + communicationStats[1] + "\nPort: " + communicationStats[2];
                    dbVar.Set<String>("EPClient.Comm.LastSuccessfulConn", lastSuccConnInfo, Source);

                    // Attempt connection info
                    string attConnInfo = "Time: ";
                    DateTime attConnTime = new DateTime(1970, 1, 1);
                    attConnTime = attConnTime.AddSeconds(Convert.ToDouble(communicationStats[3]));
                    
                    attConnInfo += attConnTime;
                    attConnInfo += "\nServer: " + communicationStats[4] + "\nPort: " + communicationStats[5];
                    dbVar.Set<String>("EPClient.Comm.LastAttemptedConn", attConnInfo, Source);

                    // Communication status info
                    // Connection status == 0 only when "rc(1)=0:rc(2)=0"
                    string commStatus = string.Empty;
                    // Both return codes must be exactly the string 0; fields of 0 and 5 report Not
                    // Connected with Error2 set to 5.
                    if (communicationStats[6].Equals("0") && communicationStats[7].Equals("0"))
                    {
                        commStatus = "Connected";
                    }
                    else
                    {
                        commStatus = "Not Connected\nError1: " + communicationStats[6] + "\nError2: " + communicationStats[7] + "\nOther: " + communicationStats[8];
                    }

                    // EPClientDataFormatter.CommCommunicationStatus reads this variable after
                    // running this formatter.
                    dbVar.Set<String>("EPClient.Comm.ConnectionStatus", commStatus, Source);
                }
                else
                {
                    dbVar.Set<String>("EPClient.Comm.LastSuccessfulConn", "Unknown", Source);
                    dbVar.Set<String>("EPClient.Comm.LastAttemptedConn", "Unknown", Source);
                    dbVar.Set<String>("EPClient.Comm.ConnectionStatus", "Unknown", Source);
                }

                status = SdCmdTbl.Status.DataFormatterOk;
            }
            catch (Exception) { status = SdCmdTbl.Status.DataFormatterException; }

            return status;
        }
    }
}
