/*
 * Reads the collected anti-spam configuration XML for this formatter's script item and records
 * whether spam filtering is enabled as the SMSMSE.SPAMEnabled product setting. The file text is
 * parsed with XPath, and the SPAEnabled node decides between Enabled and Disabled. The setting is
 * written to Db on every run and holds NotDetermined when the item is missing or parsing fails.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Alvovio.Diag;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    public class HSDEngine : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            ScriptItem scriptItem;

            // Stays NotDetermined when no script item matches ForName, becomes Success after
            // parsing, and becomes Error on any exception.
            SdCmdTbl.Status LocalStatus = SdCmdTbl.Status.NotDetermined;
            string ProdSetting = "SMSMSE.SPAMEnabled";
            SdProdSettingTbl.State SmsmseSpamEnabled = SdProdSettingTbl.State.NotDetermined;

            try
            {
                if (ScriptItemList.TryGetValue(ForName, out scriptItem))
                {
                    string rawXml = TextFileCollector.GetFile(Db, (((ScTextFile)scriptItem).FileId),
                                                                FsFiles.FormatType.Raw);
                    // The read XML begins with a BOM so the first character
                    // is skipped.
                    StringReader sXml = new StringReader(rawXml.Substring(1));
                    // Empty or malformed text throws here or at the Substring, which leaves the
                    // setting NotDetermined and the status Error.
                    XPathDocument xPathDocument = new XPathDocument(sXml);
                    XPathNavigator xPathNavigator = xPathDocument.CreateNavigator();
                    XmlNamespaceManager nsMgr = new XmlNamespaceManager(xPathNavigator.NameTable);

                    XPathNodeIterator enabledIterator = xPathNavigator.Select("/AntiSpamActions2007/AntiSpamActions2007Data/Properties/SPAEnabled");

                    // Each matching node overwrites the state, so with several nodes the last one
                    // wins. Only the exact text "1" means Enabled. No match at all keeps
                    // NotDetermined while still returning Success.
                    while (enabledIterator.MoveNext())
                    {
                        if (enabledIterator.Current.Value.Equals("1"))
                        {
                            SmsmseSpamEnabled = SdProdSettingTbl.State.Enabled;                            
                        }
                        else
                        {
                            SmsmseSpamEnabled = SdProdSettingTbl.State.Disabled;
                        }
                    }

                    LocalStatus = SdCmdTbl.Status.Success;
                }
            }
            catch (System.Exception)
            {
                LocalStatus = SdCmdTbl.Status.Error;
            }

            // Written even after an error, so the setting exists for this product after every run.
            var ps = new SdProdSetting(ProdSetting,
                                       SmsmseSpamEnabled,
                                       SMSMSE.ProductShortName
                                       );
            ps.Write(Db);

            return LocalStatus;
        }
    }
}
