/*
 * Collects a list of SEP data files by reading each one through a native decryption routine, and
 * can turn each file's stored XML into HTML with a stylesheet embedded in the assembly.
 * ScSepDatFiles.Run opens a transaction and installs GetSepDat as the content reader of one shared
 * FileInfoCollector. For each listed file, it merges in its own groups, collects the file, then
 * applies that file's transform. Each ScSepDatFile picks its stylesheet from its Xslt setting, and
 * None skips the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.Xml;
using System.Xml.Xsl;
using System.Runtime.InteropServices;
using System.IO;

namespace Alvovio.Diag.Os
{
    public class ScSepDatFile : ScTextFile
    {        
        /// <summary>
        /// SerdefPassthrough has the same value as None, so it also means no transform.
        /// </summary>
        public enum Xslt
        {
            None,
            MetaData,
            Protection,
            Sdi,
            SerDef,
            SerState,
            SerdefPassthrough = None
        }

        public Xslt XsltTransform { private get; set; }

        public ScSepDatFile()
        {
            XsltTransform = Xslt.None;
        }

        public ScSepDatFile(SystemView systemView, Expand.By expandBy, string name, string file, Xslt xslt)
        {
            SystemView = systemView;
            ExpandBy = expandBy;
            File = file;
            XsltTransform = xslt;
        }
        ///
        ///Apply XSL transform after collection
        ///
        internal void ApplyXsltTransform(Collector scriptCmd)
        {
            // A file whose contents can't be fetched is skipped silently; any other error is
            // logged to the collector rather than thrown.
            if (XsltTransform != Xslt.None)
            {
                try
                {
                    string inputString = string.Empty;

                    try
                    {
                        inputString = GetFile(scriptCmd.Db, FsFiles.FormatType.AsIs);
                    }
                    catch (FileInfo.FileException)
                    {
                        return;
                    }

                    // Input file content
                    XmlDocument xmlInput = XmlDoc.CreateXmlDocument(inputString);

                    XmlDocument xmlDo = new XmlDocument();
                    

                    // Get xsl file in a string 
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    ObjectName collectorName = new ObjectName(this);
                    // The resource is found under this object's namespace plus .Collect.EP, with
                    // the file name from GetXsltName.
                    xmlDo = SdResource.GetXmlDocument(executingAssembly, collectorName.NameSpace + ".Collect.EP", GetXsltName());

                    string xlsXsltString = xmlDo.OuterXml;

                    StringReader srXls = new StringReader(xlsXsltString);
                    XmlReader xrXls = XmlReader.Create(srXls);

                    // Load xsl stylesheet from string

                    XslCompiledTransform xCT = new XslCompiledTransform();
                    xCT.Load(xrXls);

                    // Set up output file

                    StringBuilder returnString = new StringBuilder();

                    // Taking the stylesheet's own output settings lets its declared encoding
                    // decide the branch below.
                    XmlWriter xtw = XmlWriter.Create(returnString, xCT.OutputSettings);

                    // Transform
                    xCT.Transform(xmlInput, xtw);
                    // Closing flushes the writer so returnString holds the full result.
                    xtw.Close();

                    // Return transform

                    Blob.EncodingType outputEncodingType;
                    MemoryStream outputstream;

                    // default is utf-8
                    if (xtw.Settings.Encoding.EncodingName.Equals("Unicode"))
                    {
                        // An encoding named Unicode is UTF-16, so the text is stored as UTF-16
                        // bytes; any other encoding is stored as UTF-8.
                        outputEncodingType = Blob.EncodingType.Unicode;
                        outputstream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString.ToString()));
                    }
                    else
                    {
                        outputEncodingType = Blob.EncodingType.Utf8;
                        outputstream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(returnString.ToString()));
                    }
                    AddHtml(scriptCmd.Db, outputstream, outputEncodingType);
                }
                catch (Exception e)
                {
                    scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, e.ToString()));
                }
            }
        }
        /// <summary>
        /// Retrieve Xsl Name by Xsl type
        /// </summary>
        /// <returns></returns>
        private string GetXsltName()
        {
            // The empty default is only reachable for None, which ApplyXsltTransform excludes
            // before calling.
            switch (XsltTransform)
            {
                case Xslt.MetaData:
                    return "SEP11_metadata_dat.xsl";
                case Xslt.Protection:
                    return "SEP11_Protection_dat.xsl";
                case Xslt.Sdi:
                    return "SEP11_Sdi_dat.xsl";
                case Xslt.SerDef:
                    return "SEP11_Serdef_dat.xsl";
                case Xslt.SerState:
                    return "SEP11_SerState_dat.xsl";
                default:                    
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Lets markup place child file elements directly into Files.
    /// </summary>
    [ContentProperty("Files")]
    public class ScSepDatFiles : Collector
    {
        public List<ScSepDatFile> Files { get; private set; }
        /// <summary>
        /// Called first with a null buffer to learn the needed size, then with a buffer to fill it;
        /// GetSepDat treats a zero return from the second call as success.
        /// </summary>
        [DllImport("StLibC.dll", EntryPoint = "DecryptSepDatFile", CallingConvention = CallingConvention.StdCall)]
        private static extern int DecryptSepDatFile([MarshalAs(UnmanagedType.LPWStr)] string FileName, byte[] outData, int maxSize);

        /// <summary>
        /// Appended to every file's groups on each Run.
        /// </summary>
        public List<string> Groups { get; set; }
        public List<ViewTextFileList> Views { get; set; }

        protected override bool AddNameToSource { get { return true; } }

        public ScSepDatFiles()
        {
            Files = new List<ScSepDatFile>();
            Groups = new List<string>();
            Views = new List<ViewTextFileList>();
        }

        public ScSepDatFiles(ScSepDatFile scSepDatFiles)
        {
            Files = new List<ScSepDatFile>();
            Files.Add(scSepDatFiles);
            Groups = new List<string>();
            Views = new List<ViewTextFileList>();
        }

        /// <summary>
        /// The transform reads the contents just stored, so it must follow each file's collection
        /// inside the transaction.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            Sql.TransactionBegin(Db);

            var fileInfoCollector = new FileInfoCollector(Db);
            fileInfoCollector.GetFileContent =  new FileInfoCollector.GetFileContentDelegate(GetSepDat);
            fileInfoCollector.DisplayProgress = true;

            foreach (var file in Files)
            {
                file.Groups.AddRange(Groups);
                file.Collect(fileInfoCollector, this);
                App.Current.ProgressSubItem.UpdateOperation("Applying XSLT transform");
                file.ApplyXsltTransform(this as Collector);
            }

            Sql.TransactionEnd(Db);

            return SdCmdTbl.Status.CollectFinished;
        }

        /// <summary>
        /// Any nonzero result from the filling call gives an empty array rather than partial data.
        /// </summary>
        private byte[] GetSepDat(string path)
        {
            int size = DecryptSepDatFile(path, null, 0);
            var data = new byte[size];
            size = DecryptSepDatFile(path, data, data.Length);
            if (size != 0) return new byte[0];
            return data;
        }
    }
}
