using System;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Stores the client group, preferring CurrentGroup and falling back to PreferredGroup; empty
    /// when both are empty.
    /// </summary>
    public class GetPolicyClientGroup : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status retStatus = SdCmdTbl.Status.Unknown;
            DbVar PolicyVariables = new DbVar(Db);
            string sClientGroup = string.Empty;

            try
            {
                // Check CurrentGroup
                //  => will be returned, if it is not empty
                StRegValue CurrentGroup = StRegValue.LookupByPath(Db, new RegPath("HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\SMC\\SYLINK\\SyLink"), "CurrentGroup", SystemView.Native);
                // If the value (or the key) is absent the lookup returns null, and
                // PreferredGroup is used instead; if that is absent too, the group stays empty.
                if (CurrentGroup != null && CurrentGroup.Value != string.Empty)
                {
                    sClientGroup = CurrentGroup.Value;
                }
                else
                {
                    // If Client has not connected to manager yet,
                    // we should use PreferredGroup instead
                    StRegValue PreferredGroup = StRegValue.LookupByPath(Db, new RegPath("HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\SMC\\SYLINK\\SyLink"), "PreferredGroup", SystemView.Native);
                    if (PreferredGroup != null && PreferredGroup.Value != string.Empty)
                    {
                        sClientGroup = PreferredGroup.Value;
                    }
                }

                // set the variable
                PolicyVariables.Set<string>("EPClient.Policy.ClientGroup", sClientGroup, Source);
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
