/*
 * Reads one attribute from the client's policy XML for the location selected in the registry,
 * storing it in Attribute and logging any failure through the script command. The constructor
 * first matches the registry CurLocation value against Location names in the serdef file to find
 * that location's control mode. Mode 0 searches serdef itself, while mode 1 switches to the cltdef
 * file and searches for the NORMAL location instead. It then walks the caller's policyNode XPath
 * and takes attrName from the first node whose Name contains the location. Errors and exceptions
 * are collected in one string and logged once at the end.
 */
using System;

using Alvovio.Diag;

namespace Alvovio.Diag.Products
{   
    /// <summary>
    /// Parses IPS status from selected profile
    /// </summary>
    public class ClientConfigParser
    {
        /// <summary>
        /// Stays null unless a matching policy node is found, and is an empty string when the node
        /// exists but lacks attrName.
        /// </summary>
        public String Attribute { get; private set; }

        public ClientConfigParser(Framework.ScriptCmd scBase, string policyNode, string attrName)
        {   
            // Later failures overwrite earlier ones, so at most one message is logged.
            string error = string.Empty;
            bool foundNode = false;

            try
            {
                // Get currently selected location
                Os.StRegValue CurLocation = Os.StRegValue.LookupByPath(scBase.Db, 
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC", 
                    "CurLocation", Framework.SystemView.X32);

                string policyLocation = CurLocation.Value;
                string controlMode = string.Empty;

                // Find ClientControlMode node within Locations
                Framework.ScriptItem clientDefSItem;
                // If serdef is absent, nothing further runs and no error is recorded, so Attribute
                // stays null without any log entry.
                bool found = scBase.ScriptItemList.TryGetValue("serdef", out clientDefSItem);
                if (found)
                {
                    var clientDefData = Os.TextFileCollector.GetFile(scBase.Db, (clientDefSItem as Os.ScTextFile).FileId);
                    var xpd = Framework.XmlDoc.CreateXPathDocument(clientDefData);
                    var nav = xpd.CreateNavigator();

                    // Find client control mode node
                    var it = nav.Select("/TridentConfig/Profile/Locations/Location");

                    bool foundLocation = false;  
                    // Uses an exact, case-sensitive match on Name and stops at the first matching
                    // Location.
                    while (!foundLocation && it.MoveNext())
                    {
                        if (it.Current.GetAttribute("Name", string.Empty).Equals(policyLocation))
                        {
                            // Found client control mode node, get mode
                            foundLocation = true;
                            // This selects relative to the matched Location, so it reads the
                            // ControlMode under that Location.
                            it = it.Current.Select("ControlMode");
                            it.MoveNext();
                            controlMode = it.Current.GetAttribute("Mode", string.Empty);
                        }
                    }

                    if (foundLocation)
                    {
                        // Different control modes
                        if (controlMode.Equals("0"))
                        {
                            // Normal control mode
                        }
                        else if (controlMode.Equals("1"))
                        {
                            // Client control mode
                            found = scBase.ScriptItemList.TryGetValue("cltdef", out clientDefSItem);
                            if (!found)
                            {
                                error = "Error: cltdef.dat not found in database";
                            }
                            else
                            {
                                // Policy lookup: NORMAL
                                policyLocation = "NORMAL";

                                // Reinitialize nav and it
                                clientDefData = Os.TextFileCollector.GetFile(scBase.Db, (clientDefSItem as Os.ScTextFile).FileId);
                                xpd = Framework.XmlDoc.CreateXPathDocument(clientDefData);
                                nav = xpd.CreateNavigator();
                            }
                        }
                        else if (controlMode.Equals("2"))
                        {
                            // Mixed control mode
                            error = "Error: Mixed control mode currently not supported";
                        }

                        // Mode 2 and any other value skip the search, and only mode 2 records an
                        // error.
                        if (controlMode.Equals("0") || controlMode.Equals("1"))
                        {                            
                            // Find policy location node
                            it = nav.Select(policyNode);
                        
                            while (!foundNode && it.MoveNext())
                            {
                                // Contains is used here rather than Equals, so in mode 1 a node
                                // named, for example, NORMAL_X also matches; the first match wins.
                                if (it.Current.GetAttribute("Name", string.Empty).Contains(policyLocation))
                                {
                                    foundNode = true;
                                    Attribute = it.Current.GetAttribute(attrName, string.Empty);
                                }
                            }

                            if (!foundNode)
                            {
                                error = "Error: Policy node '" + policyNode + "' not found in policy file";
                            }
                        }
                    }
                    else
                    {
                        error = "Error: Location node '" + policyLocation + "' not found in policy file";
                    }
                }
            }
            catch (Exception exc)
            {
                // Message, source and stack trace all go into the log so the failing step can be
                // traced.
                string err = exc.Message + "\n" + exc.Source + "\n" + exc.StackTrace;
                error = "Error: ClientConfigParser had an exception: " + err;
            }

            if (error != string.Empty)
            {                
                scBase.Log(new Tables.CmdLogEntry(
                    new Framework.ObjectName(this), Tables.SdCmdLogTbl.EntryType.Error, "IPSStatus: " + error));
            }
        }
    }
}
