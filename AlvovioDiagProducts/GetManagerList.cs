/*
 * Reads the server list from the collected Sylink XML file and writes one manager row for each
 * Server element. Each row holds the address, the HTTP and HTTPS ports and two verification flags.
 * The work runs either from Run or directly from the constructor that takes another command, in
 * which case that command's items and Db are used. Every exception is swallowed, so Run returns Ok
 * even when nothing was written.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.XPath;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class GetManagerList : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            _GetManagerList(this);
            return SdCmdTbl.Status.Ok;
        }

        public GetManagerList()
            : base()
        {
        }

        /// <summary>
        /// Runs the whole read during construction against scBase rather than this instance's own
        /// items.
        /// </summary>
        public GetManagerList(ScriptCmd scBase)
        {
            _GetManagerList(scBase);
        }

        public void _GetManagerList(ScriptCmd scBase)
        {
            try
            {
                ScriptItem Sylink;
                // A missing Sylink item leaves Sylink null; the as-cast then gives null and
                // reading FileId throws. The outer catch swallows that, so no rows are written.
                scBase.ScriptItemList.TryGetValue("Sylink", out Sylink);
                string _sSylinkContent = TextFileCollector.GetFile(scBase.Db, (Sylink as ScTextFile).FileId, FsFiles.FormatType.Text);
                StringReader reader = new StringReader(_sSylinkContent);
                XPathDocument document = new XPathDocument(reader);
                XPathNavigator navigator = document.CreateNavigator();
                XPathNodeIterator it = navigator.Select("/ServerSettings/CommConf/ServerList/ServerPriorityBlock/Server");
                // Rows are written as each server is read, so an exception part way through keeps
                // the rows already written.
                while (it.MoveNext())
                {
                    string addr = it.Current.GetAttribute("Address", string.Empty);
                    int httpPort;
                    // An absent or unparseable port becomes 0. For example, HttpPort="abc" (format
                    // error) and "99999999999" (overflow) both give 0.
                    try
                    {
                        string httpPortstr = it.Current.GetAttribute("HttpPort", string.Empty);
                        if (httpPortstr == string.Empty)
                        {
                            httpPort = 0;
                        }
                        else
                        {                        
                            httpPort = Convert.ToInt32(httpPortstr);
                        }
                    }
                    catch (System.Exception)
                    {
                        httpPort = 0;
                    }

                    int httpsPort;
                    try
                    {
                        string httpsPortstr = it.Current.GetAttribute("HttpsPort", string.Empty);
                        if (httpsPortstr == string.Empty)
                        {
                            httpsPort = 0;
                        }
                        else
                        {
                            httpsPort = Convert.ToInt32(httpsPortstr);
                        }
                    }
                    catch (System.Exception)
                    {
                        httpsPort = 0;
                    }

                    string verifyCA = it.Current.GetAttribute("HttpsVerifyCA", string.Empty);
                    // Unlike the ports, an invalid HttpsVerifyCA throws and ends the
                    // loop, so later servers are not written. A missing one is stored as 0.
                    int isVerifyCA = verifyCA == string.Empty ? 0 : Convert.ToInt32(verifyCA);

                    string verifySig = it.Current.GetAttribute("VerifySignatures", string.Empty);
                    int isVerifySig = verifySig == string.Empty ? 0 : Convert.ToInt32(verifySig);

                    // When both Http and Https Port do not exits, remap default port to Http 80
                    if (httpPort == 0 && httpsPort == 0)
                    {
                        // Example: a server with neither port attribute is stored as HTTP 80 and
                        // HTTPS 0. One with only HttpsPort="443" keeps HTTP 0 and HTTPS 443.
                        httpPort = 80;
                    }

                    EPClientManager manager = new EPClientManager("Server List",
                                                    "Priority Block", addr, httpPort, httpsPort, isVerifyCA, isVerifySig);

                    manager.Write(scBase.Db);
                }

                
            }
            catch (System.Exception)
            {
            }

        }

    }
}
