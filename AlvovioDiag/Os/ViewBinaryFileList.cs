/*
 * View definition for a binary-file list, written to the database by ScBinaryFiles after
 * collection. It serializes itself and starts with no groups and an empty source name.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using FormatType = Alvovio.Diag.Tables.FsFiles.FormatType;

namespace Alvovio.Diag.Os
{
    public class ViewBinaryFileList : SdvView
    {
        public FormatType Format { get; set; }
        public List<string> Groups { get; set; }
        /// <summary>
        /// Returns the instance itself as the object to serialize.
        /// </summary>
        public override object XmlObject { get { return this; } }
        public override string XmlAssembly { get { return "FileSystem.dll"; } }
        public override string DisplayedBy { get { return "SdvData.BinaryFileList"; } }

        public ViewBinaryFileList()
        {
            this.Groups = new List<string>();
            this.Source = new ObjectName();
        }
    }
}
