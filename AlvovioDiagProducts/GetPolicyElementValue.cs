/*
 * Reads the text of one element from the endpoint policy XML for the current location and stores
 * it as EPClient.Policy.<VarName>. The control mode picks the file: serdef for a mode containing
 * "0", cltdef with the location forced to "NORMAL" for one containing "1", and no file otherwise.
 * Node1 selects the candidate location elements and Node2 the element under the matched one. A
 * missing file or location stores an empty value with status Ok; exceptions give Error without
 * storing anything.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.XPath;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Products
{
    public class GetPolicyElementValue : DataFormatter
    {
        public Dictionary<string, ScriptItem> _dCItems;
        public string VarName { get; set; }
        public string Node1 { get; set; }
        public string Node2 { get; set; }

        protected override bool AddNameToSource
        {
            get { return true; }
        }

        /// <summary>
        /// The form a script creates: VarName, Node1 and Node2 come from its attributes, the items
        /// from the script when it runs.
        /// </summary>
        public GetPolicyElementValue()
        {
        }

        public GetPolicyElementValue(string varName, string node1, string node2, Dictionary<string, ScriptItem> dCItems)
        {
            VarName = varName;
            Node1 = node1;
            Node2 = node2;
            _dCItems = dCItems;
            Name = varName;
        }

        public override SdCmdTbl.Status Run()
        {
            try
            {
                // Replaces any items from the constructor with the running script's list before it
                // is handed to the formatter and used for the file lookup.
                _dCItems = ScriptItemList;
            }
            catch { };

            SdCmdTbl.Status retStatus = SdCmdTbl.Status.Unknown;
            DbVar PolicyVariables = new DbVar(Db);
            string _sReturnValue = string.Empty;

            try
            {
                EPClientDataFormatter policy = new EPClientDataFormatter(Db, _dCItems);
                policy.ElementValueVarName = VarName;
                string _sLocation = policy.PolicyLocation;
                string _sClientControlMode = policy.PolicyClientControlMode;
                ScriptItem DCItem;
                string _sDCItem = string.Empty;
                // Example: mode "1" gives cltdef and location "NORMAL" whatever the current
                // location is. "0" is checked first when both digits appear.
                if (_sClientControlMode.Contains("0"))
                {
                    _sDCItem = "serdef";
                }
                else if (_sClientControlMode.Contains("1"))
                {
                    _sDCItem = "cltdef";
                    _sLocation = "NORMAL";
                }

                if (_sDCItem != string.Empty)
                {
                    bool ret = _dCItems.TryGetValue(_sDCItem, out DCItem);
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
                            if (it.Current.GetAttribute("Name", string.Empty).Contains(_sLocation))
                            {
                                
                                // The first location whose Name contains the current location
                                // wins; later ones are not examined.
                                isSelectedLocation = true;
                                // Node2 is an absolute path under Node1; its rest is selected
                                // from the matched location, so the value comes from that location.
                                it = it.Current.Select(Node2.StartsWith(Node1) ? "." + Node2.Substring(Node1.Length) : Node2);
                                it.MoveNext();
                                // For a node of an untyped XPathDocument, TypedValue is its string
                                // value: the concatenated text of the element and its descendants.
                                // For example, an element whose text is "{abc}" yields "{abc}".
                                _sReturnValue = it.Current.TypedValue.ToString();
                            }
                        }
                        if (isSelectedLocation == false)
                        {
                            _sReturnValue = string.Empty;
                        }
                    }
                }

                PolicyVariables.Set<string>("EPClient.Policy." + VarName, _sReturnValue, Source);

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
