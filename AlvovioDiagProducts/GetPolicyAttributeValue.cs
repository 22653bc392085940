/*
 * Reads one attribute from the endpoint policy XML for a location and stores it as the variable
 * EPClient.Policy.<VarName>. The client control mode picks the file: serdef for a mode containing
 * "0", or cltdef for one containing "1", with the location then forced to "NORMAL". Node1 selects
 * the candidate location elements, Node2 the element under the matched one, and AttributeName the
 * attribute to read. A non-empty PolicyLink replaces the current location as the name to match.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.XPath;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    public class GetPolicyAttributeValue : DataFormatter
    {
        public Dictionary<string, ScriptItem> DCItems;
        public string VarName { get; set; }
        public string Node1 { get; set; }
        public string Node2 { get; set; }
        public string AttributeName { get; set; }
        public string PolicyLink { get; set; }

        protected override bool AddNameToSource
        {
            get { return true; }
        }

        /// <summary>
        /// The form a script creates: VarName, Node1, Node2, AttributeName and PolicyLink come from
        /// its attributes, the items from the script when it runs.
        /// </summary>
        public GetPolicyAttributeValue()
        {
            PolicyLink = string.Empty;
        }

        public GetPolicyAttributeValue(string varName,string node1, string node2, string attributeName, Dictionary<string, ScriptItem> dCItems, string policyLink)
        {
            this.VarName = varName;
            this.Node1 = node1;
            this.Node2 = node2;
            this.AttributeName = attributeName;
            this.DCItems = dCItems;
            this.PolicyLink = policyLink;
            Name = varName;
        }  

        public override SdCmdTbl.Status Run()
        {
            try
            {
                // Run replaces any items passed to the constructor with the running script's own
                // list.
                DCItems = ScriptItemList;
            }
            catch { }

            SdCmdTbl.Status retStatus = SdCmdTbl.Status.Unknown;
            DbVar PolicyVariables = new DbVar(Db);
            string sReturnValue = string.Empty;

            try
            {
                EPClientDataFormatter policy = new EPClientDataFormatter(Db);
                string sLocation = string.Empty;
                // An empty PolicyLink falls back to the current location; otherwise the link text
                // is matched against location names. A cltdef mode overrides both with "NORMAL".
                if (PolicyLink.Equals(string.Empty))
                {
                    sLocation = policy.PolicyLocation;
                }
                else
                {
                    sLocation = PolicyLink;
                }

                string clientControlMode = policy.PolicyClientControlMode;
                ScriptItem DCItem;
                string _sDCItem = string.Empty;
                // "0" is tested first, so a mode containing both digits uses serdef. A mode with
                // neither digit, e.g. "2", selects no file and stores an empty value.
                if (clientControlMode.Contains("0"))
                {
                    _sDCItem = "serdef";
                }
                else if (clientControlMode.Contains("1"))
                {
                    _sDCItem = "cltdef";
                    sLocation = "NORMAL";
                }

                if (_sDCItem != string.Empty)
                {
                    // A missing file item also stores an empty value with status Ok.
                    bool ret = DCItems.TryGetValue(_sDCItem, out DCItem);
                    if (ret == true)
                    {
                        string _sDCItemContent = TextFileCollector.GetFile(Db, (DCItem as ScTextFile).FileId, FsFiles.FormatType.Text);
                        StringReader reader = new StringReader(_sDCItemContent);
                        XPathDocument document = new XPathDocument(reader);
                        XPathNavigator navigator = document.CreateNavigator();
                        XPathNodeIterator it = navigator.Select(Node1);

                        bool isSelectedLocation = false;
                        while (!isSelectedLocation && it.MoveNext())
                        {
                            // check if selected location
                            if (it.Current.GetAttribute("Name", string.Empty).Contains(sLocation))
                            {
                                isSelectedLocation = true;
                                // Node2 is an absolute path under Node1; its rest is evaluated
                                // from the matched node, so it yields the first match under it.
                                it = it.Current.Select(Node2.StartsWith(Node1) ? "." + Node2.Substring(Node1.Length) : Node2);
                                it.MoveNext();
                                // Example: Node1 ".../HPPPolicyZone/HPPPolicy" with Node2
                                // ".../HPPPolicy/BASHPolicy" selects "./BASHPolicy" under the
                                // matched policy. The attribute is read with an empty namespace,
                                // so it is empty when absent.
                                sReturnValue = it.Current.GetAttribute(AttributeName, string.Empty);                                
                            }
                        }
                    }
                }

                // Set on every path that does not throw, with an empty value when no file or
                // location matched.
                PolicyVariables.Set<string>("EPClient.Policy." + VarName, sReturnValue, Source);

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
