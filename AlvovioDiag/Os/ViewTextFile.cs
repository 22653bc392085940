/*
 * Describes a text file view rendered by SdvData.TextFile, with this object itself as its XML.
 * ScTextFile.Collect sets FileId, which is 0 when several files were collected.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    public class ViewTextFile : SdvView
    {
        public FsFiles.FormatType Format { get; set; }

        public long FileId { get; set; }

        public override object XmlObject { get { return this; } }
        public override string XmlAssembly { get { return "FileSystem.dll"; } }
        // used by SdvData.TextFile.xsl
        public override string DisplayedBy { get { return "SdvData.TextFile"; } }

        public ViewTextFile()
        {
            this.Source = new ObjectName();
        }
    }
}
