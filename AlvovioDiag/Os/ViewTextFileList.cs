/*
 * Describes a list view of collected text files, rendered by SdvData.TextFileList with this object
 * as its XML. ScTextFiles.Run writes each one after all its files are collected, within the same
 * transaction.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.Collections.Generic;

namespace Alvovio.Diag.Os
{
    public class ViewTextFileList : SdvView
    {
        public FsFiles.FormatType Format { get; set; }
        public List<string> Groups { get; set; }

        public override object XmlObject { get { return this; } }
        public override string XmlAssembly { get { return "FileSystem.dll"; } }
        // used by SdvData.TextFileList.xsl
        public override string DisplayedBy { get { return "SdvData.TextFileList"; } }

        public ViewTextFileList()
        {
            this.Groups = new List<string>();
            this.Source = new ObjectName();
        }
    }
}
