/*
 * Describes a flow-document view, shown by SdvData.FlowDoc, that is identified either by a row id
 * or by a name. Each public constructor chains to the private one, which sets Source and Path and
 * resets RowId to 0 and Name to empty. The public constructor then fills in only its own
 * identifier. XmlObject hands SdvView.Write a FlowDocSerialize that holds RowId and Name.
 */
using Alvovio.Diag.Tables;
using System.IO;

namespace Alvovio.Diag.Framework
{
    #region FlowDocSerialize
    public class FlowDocSerialize
    {
        public long     RowId { get; set; }
        public string   Name { get; set; }

        public FlowDocSerialize()
        {
        }

        public FlowDocSerialize(FlowDocView flowDocView)
        {
            RowId = flowDocView.RowId;
            Name = flowDocView.Name;
        }
    }
    #endregion

    #region FlowDocView
    public class FlowDocView : SdvView
    {
        public override string DisplayedBy { get { return "SdvData.FlowDoc"; } }
        

        public override object XmlObject { get { return new FlowDocSerialize(this); } }
        public override string XmlAssembly { get { return "ScriptEngine.dll"; } }
        
        public long RowId { get; set; }
        public string Name { get; set; }

        private FlowDocView(ObjectName source, string path)
        {
            RowId = 0;
            Name = string.Empty;

            Source = source;
            Path = path;
        }

        /// <summary>
        /// For example (src, "docs/a", 42) gives RowId 42 and an empty Name.
        /// </summary>
        public FlowDocView(ObjectName source, string path, long rowId)
            : this(source, path)
        {
            RowId = rowId;
        }

        public FlowDocView(ObjectName source, string path, string name)
            : this(source, path)
        {
            Name = name;
        }
    }
	#endregion
}
