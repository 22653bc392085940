/*
 * View definition for one directory. ScDir sets DirPath to each expanded path before writing it;
 * the view serializes itself and starts with an empty source name.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
    public class ViewDirectory : SdvView
    {
        public string DirPath { get; set; }

        public override object XmlObject { get { return this; } }
        public override string XmlAssembly { get { return "FileSystem.dll"; } }
        public override string DisplayedBy { get { return "SdvData.FileExp"; } }

        public ViewDirectory()
        {
            this.Source = new ObjectName();
        }
    }
}
