/*
 * Reads global exception entries from the serdef.dat XML policy file and writes one exception row
 * for each matching entry. Run first looks for the file among the collected script items. Only
 * when that lookup does not succeed does it read the file from the client's configured config
 * folder. WriteException then turns each selected XML element into a record, sets its source and,
 * for values that start with a bracketed token, expands the value into a path. Run returns Ok
 * after parsing and Error if reading or parsing throws. It stays Unknown when neither source
 * yields the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class GetExceptions : DataFormatter
    {
        public Dictionary<string, ScriptItem> DCItems;

        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status retStatus = SdCmdTbl.Status.Unknown;
            ScriptItem DCItem = new ScriptItem();
            bool ret = false;
            string _sDCItemContent = string.Empty;

            // Try to get serdef.dat from collect
            try
            {
                // With no "serdef" item, DCItem is null, the as-cast gives null and reading FileId
                // throws; the empty catch swallows it and ret stays false, so the config folder is
                // tried. If the item exists but reading the file throws, ret is already true and
                // the fallback is skipped.
                ret = ScriptItemList.TryGetValue("serdef", out DCItem);
                _sDCItemContent = TextFileCollector.GetFile(Db, (DCItem as ScTextFile).FileId, FsFiles.FormatType.Text);
            }
            catch { }

            // Try from the config folder
            if (ret == false)
            {
                try
                {
                    string sConfigPath = Expand.Value(Db, Expand.By.Normal, "%EPClient.Folder.ConfigDir%\\serdef.dat");
                    Alvovio.Diag.Os.FileInfo file = Alvovio.Diag.Os.FileInfo.LookupByPath(Db, sConfigPath, SystemView.Default);
                    _sDCItemContent = TextFileCollector.GetFile(Db, file.UID, FsFiles.FormatType.Text);
                    ret = true;
                }
                catch { }
            }

            // If the item was found but its content stayed empty, XPathDocument throws on the
            // empty string and Run reports Error.
            if (ret == true)
            {
                try
                {
                    StringReader reader = new StringReader(_sDCItemContent);
                    XPathDocument document = new XPathDocument(reader);
                    XPathNavigator navigator = document.CreateNavigator();
                    // Only the three element names below are written; any other child of
                    // GEHGeneral is skipped.
                    foreach (XPathNavigator node in navigator.Select("/TridentConfig/Profile/GlobalGroups/GEHGeneralZone/GEHGeneral/*"))
                    {
                        switch (node.Name)
                        {
                            case "GlobalExceptionFileName":
                            case "GlobalExceptionDirectory":
                            case "GlobalExceptionFileExtension":
                                WriteException(node);

                                break;
                        }
                    }

                    retStatus = SdCmdTbl.Status.Ok;
                }
                catch (Exception)
                {
                    retStatus = SdCmdTbl.Status.Error;
                }
            }

            return retStatus;
        }

        /// <summary>
        /// Builds one exception record from an element. Every attribute missing from the element
        /// comes back from GetAttribute as an empty string, so no field here is null. Source is
        /// Collected when ScanCategories is empty and Exclusions otherwise.
        /// </summary>
        private void WriteException(XPathNavigator node)
        {
            EPClientException exception = new EPClientException();

            // LocalName drops any namespace prefix, so the type is the bare element name, e.g.
            // GlobalExceptionDirectory.
            exception.ExceptionType = node.LocalName;
            exception.ExcludeSubdirectories = node.GetAttribute("ExcludeSubdirectories", string.Empty);
            exception.ExtensionList = node.GetAttribute("ExtensionList", string.Empty);
            exception.FirstAction = node.GetAttribute("FirstAction", string.Empty);
            exception.Name = node.GetAttribute("Name", string.Empty);
            exception.Owner = node.GetAttribute("Owner", string.Empty);
            exception.ProtectionTechnology = node.GetAttribute("ProtectionTechnology", string.Empty);
            exception.ScanCategories = node.GetAttribute("ScanCategories", string.Empty);
            exception.SecondAction = node.GetAttribute("SecondAction", string.Empty);
            exception.Value = node.GetAttribute("Value", string.Empty);
            
            if (exception.ScanCategories.Equals(string.Empty))
            {
                exception.Source = EPClientExceptionTbl.Source.Collected;
            }
            else
            {
                exception.Source = EPClientExceptionTbl.Source.Exclusions;
            }

            //  Expand
            // COMMON_*, PROGRAM_*
            //       => COMMON + APPLICATIONDATA, PROGRAM + FILES
            // [*]
            //  => %*%
            if (exception.Value.StartsWith("%["))
            {
                string sPath = exception.Value;

                // Example: "%[COMMON_APPDATA]%\Foo" becomes "%COMMONAPPLICATIONDATA%\Foo". The
                // bare token with no trailing backslash gets one added, so both forms end with a
                // directory separator.
                if (sPath.StartsWith("%[COMMON_APPDATA]%"))
                {
                    sPath = sPath.Replace("%[COMMON_APPDATA]%\\", "%COMMONAPPLICATIONDATA%\\");
                    sPath = sPath.Replace("%[COMMON_APPDATA]%", "%COMMONAPPLICATIONDATA%\\");
                }
                else
                {
                    // Generic rewrite, traced: "%[PROGRAM_FILES]%\App" becomes
                    // "%PROGRAM_FILES%\App" and then "%PROGRAMFILES%\App". The COMMON_ and
                    // PROGRAM_ replacements act on the whole string, not only on the token.
                    sPath = sPath.Replace("%[", "%");
                    sPath = sPath.Replace("]%\\", "%\\");
                    sPath = sPath.Replace("]%", "%\\");
                    sPath = sPath.Replace("COMMON_", "COMMON");
                    sPath = sPath.Replace("PROGRAM_", "PROGRAM");
                }

                // Only values that start with "%[" get an ExpandedValue assigned; all others are
                // written without one being set here.
                sPath = Expand.Value(Db, Expand.By.PathWithArch, sPath);
                exception.ExpandedValue = sPath;
            }

            exception.Write(Db);
        }

    }
}
