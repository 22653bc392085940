/*
 * Collects license files as text files and turns each key entry in them into a License row. After
 * the inherited Collect has stored a file and set SCmd, ParseLicenses reads the raw content back
 * from the database and walks every license element. For each key it derives dates, a count,
 * warning and grace periods, an expiry and a status text. The three private readers turn a missing
 * or malformed value into an empty string, MinValue or 0 instead of an exception.
 */
using System;
using System.Xml;

using Alvovio.Diag.Framework;
using Path = System.IO.Path;
using Directory = System.IO.Directory;

namespace Alvovio.Diag.Os
{    
    public class ScLicenseFile : ScTextFile
    {
        public string PingName { get; set; }

        public ScLicenseFile()
        {
            
        }               

        // parses the XML license file and sets the property members of the store License objects.
        public void ParseLicenses(Db db, long id) 
        {
            // SCmd is read below, so Collect must have run first. Any exception, such as bad XML
            // or a non-numeric policy period, stops parsing this file but keeps the rows already
            // written.
            try
            {      
                FileInfo fileInfo = FileInfo.Lookup(db, id);

                string licenseXml = TextFileCollector.GetFile(db, id, Alvovio.Diag.Tables.FsFiles.FormatType.Raw);                
                string sourceFile = fileInfo.ShortName;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(licenseXml);

                //Extract all 'license' element nodes from parsed file
                System.Xml.XmlNodeList licenseXmlElements = doc.GetElementsByTagName("license");

                foreach (XmlNode licenseXmlElement in licenseXmlElements)
                {
                    //LicenseXmlElement is the 'license' element node, loop the 'key' element node only,
                    //there are several node within the 'license' node, but we only need the 'key' node
                    //indicating the licensed item name.
                    foreach (XmlNode childxmlnode in licenseXmlElement.ChildNodes)
                    {
                        // Only direct children named key produce rows; name, version and the other
                        // fields are read from inside that key element.
                        if (childxmlnode.Name == "key")
                        {
                            Tables.License licence = new Tables.License();
                            licence.Product = this.SCmd.ShortName;
                            licence.Source = sourceFile;
                            //Licence item name
                            licence.Name = GetInnerText(childxmlnode, "name");

                            licence.Version = GetInnerText(childxmlnode, "version");

                            licence.StartDate = GetDateValue(childxmlnode, "start_date");
                            licence.EndDate = GetDateValue(childxmlnode, "end_date");                          
                                                       
                            licence.Count = GetIntValue(childxmlnode, "count");                            
                            //Default Values
                            string warnPolicy = GetInnerText(childxmlnode, "warn_policy");
                            // The period is the second comma-separated part of the policy; a
                            // policy without one gives -1.
                            if (!string.IsNullOrEmpty(warnPolicy))
                            {
                                char[] delimiters = { ',' };
                                string[] warnPeriod = warnPolicy.Split(delimiters);
                                if (warnPeriod != null && warnPeriod.Length > 1)
                                {
                                    // For a policy of "x,30" this gives 30, while a non-numeric
                                    // second part throws and ends parsing. An empty policy leaves
                                    // WarnPeriod untouched.
                                    licence.WarnPeriod = Int32.Parse(warnPeriod[1]);
                                }
                                else { licence.WarnPeriod = -1; }
                            }

                            String gracePolicy = GetInnerText(childxmlnode, "grace_policy");

                            // Same rule as the warning period; an empty policy leaves GracePeriod
                            // at whatever the new License holds.
                            if (!string.IsNullOrEmpty(gracePolicy))
                            {
                                char[] delimiters = { ',' };
                                string[] gracePeriod = gracePolicy.Split(delimiters);
                                if (gracePeriod != null && gracePeriod.Length > 1)
                                {
                                    licence.GracePeriod = Int32.Parse(gracePeriod[1]);
                                }
                                else { licence.GracePeriod = -1; }
                            }
                                                       
                            // A missing or unparsable end date comes back as MinValue and means no
                            // expiry. Otherwise the expiry is the end date moved back by
                            // GracePeriod days, for example 30 days earlier. A GracePeriod of -1
                            // moves it one day later.
                            if(licence.EndDate == DateTime.MinValue) // Feature does not expire
                                licence.Expiry = DateTime.MaxValue;
                            else //Feature is subject to expiry
                                licence.Expiry = licence.EndDate.Subtract(new TimeSpan(licence.GracePeriod, 0, 0, 0));                                

                            // Licensed needs both a start date and an expiry, with today between
                            // them inclusive. A key that lacks either date is reported as Not
                            // Licensed, not Expired.
                            if(licence.StartDate != DateTime.MinValue && licence.Expiry != DateTime.MaxValue)
                            {//Potentially subject to expiry
                                if(DateTime.Today >= licence.StartDate && DateTime.Today <= licence.Expiry)
                                    licence.Status = "Licensed";
                                else
                                    licence.Status = "Expired";
                            }
                            else
                            {//Potentially never expires
                                licence.Status = "Not Licensed";
                            }
                            
                            // Each key is written as soon as it is built, inside the transaction
                            // that ScLicenseFiles.Run opens when it is the caller.
                            licence.Write(db);                            
                        }//end If childxmlnode.Name=key
                    }//End for each childxmlnode in licensexmlelements.              
                }//End for each licensexmlelement ins expanded file
                
            } // END TRY
            catch (Exception e)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Info, "Error parsing license File: " + e.Message);
            }
        }

        /* private functions to get values from xml Nodes */
        private string GetInnerText(XmlNode node, string tagname)
        {
            try { 
                    // A missing child makes the indexer return null, and the resulting exception
                    // is turned into an empty string.
                    string innerText = node[tagname].InnerText;
                    return innerText;
                }
	        catch(Exception excp) 
	        {
                DebugLog.Current.Write(DebugLog.EntryType.Info, "Value not found for node " + tagname);
                return "";
	        }
        }

        private DateTime GetDateValue(XmlNode node, string tagname)
        {
            try
            {
                string innerDate = node[tagname].InnerText;
                // Parsing uses the current culture; a missing or unparsable value gives MinValue,
                // which ParseLicenses treats as no date.
                DateTime date = DateTime.Parse(innerDate);
                return date;
            }
            catch (Exception excp)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Info, "Value not found for node " + tagname);
                return System.DateTime.MinValue;
            }
        }

        private int GetIntValue(XmlNode node, string tagname)
        {
            try
            {
                string txtVal = node[tagname].InnerText;
                // A missing or non-numeric count gives 0.
                int value = Int32.Parse(txtVal);
                return value;
            }
            catch (Exception excp)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Info, "Value not found for node " + tagname);
                return 0;
            }
        }
    }
}
