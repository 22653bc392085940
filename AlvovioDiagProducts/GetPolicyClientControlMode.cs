/*
 * Finds the control mode of the current policy location in the collected serdef file. It stores
 * the mode as EPClient.Policy.ClientControlMode in a labelled form such as "Server(0)". Without a
 * serdef item nothing is stored, yet Run still returns Ok; only exceptions give Error.
 */
using System;
using System.IO;
using System.Xml.XPath;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    public class GetPolicyClientControlMode : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status retStatus = SdCmdTbl.Status.Unknown;
            string retValue = string.Empty;
            DbVar PolicyVariables = new DbVar(Db);

            try
            {
                EPClientDataFormatter policy = new EPClientDataFormatter(Db);
                string sLocation = policy.PolicyLocation;
                ScriptItem DCItem;
                string clientControlMode = string.Empty;
                if (ScriptItemList.TryGetValue("serdef", out DCItem))
                {
                    string _sDCItemContent = TextFileCollector.GetFile(Db, (DCItem as ScTextFile).FileId, FsFiles.FormatType.Text);
                    StringReader reader = new StringReader(_sDCItemContent);
                    XPathDocument document = new XPathDocument(reader);
                    XPathNavigator navigator = document.CreateNavigator();

                    XPathNodeIterator it;
                    it = navigator.Select("/TridentConfig/Profile/Locations/Location");
                    bool hasNode = it.MoveNext();
                    bool isSelectedLocation = false;
                    while (!isSelectedLocation && hasNode)
                    {
                        // check if selected location
                        if (it.Current.GetAttribute("Name", string.Empty).Equals(sLocation))
                        {
                            // Here, unlike the other policy readers, the name must equal the
                            // location exactly. After a match, it is replaced by the ControlMode
                            // iterator, and the loop ends because isSelectedLocation is set.
                            isSelectedLocation = true;
                            it = it.Current.Select("ControlMode");
                            it.MoveNext();
                            clientControlMode = it.Current.GetAttribute("Mode", string.Empty);
                        }
                        hasNode = it.MoveNext();
                    }

                    // Values outside 0 to 2 keep the raw text. For example, no matching location
                    // leaves the mode empty and gives "Unknown()", and "3" gives "Unknown(3)".
                    if (clientControlMode.Equals("0"))
                   {
                        retValue = "Server(0)";

                    }
                    else if (clientControlMode.Equals("1"))
                    {
                        retValue = "Client(1)";
                    }
                    else if (clientControlMode.Equals("2"))
                    {
                        retValue = "Mixed(2)";
                    }
                    else
                    {
                        retValue = "Unknown(" + clientControlMode + ")";
                    }

                    // set the variable for program file
                    PolicyVariables.Set<string>("EPClient.Policy.ClientControlMode", retValue, Source);
                }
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
