/*
 * Describes a flow-document view that is backed by a file name and shown by SdvData.FlowDoc. When
 * SdvView writes the view, XmlObject supplies a FlowDocFileSerialize that copies FileName at that
 * moment.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    #region FlowDocFileSerialize
    public class FlowDocFileSerialize
    {
        public string    FileName { get; set; }

        public FlowDocFileSerialize()
        {
        }

        public FlowDocFileSerialize(FlowDocFileView flowDocFileView)
        {
            FileName = flowDocFileView.FileName;
        }
    }
	#endregion

    #region FlowDocFileView

    public class FlowDocFileView : SdvView
    {
        public override string DisplayedBy { get { return "SdvData.FlowDoc"; } }
        

        /// <summary>
        /// A new snapshot is built on each read, so a FileName change does not alter one already
        /// taken.
        /// </summary>
        public override object XmlObject { get { return new FlowDocFileSerialize(this); } }
        public override string XmlAssembly { get { return "ScriptEngine.dll"; } }

        public string   FileName { get; set; }
    }
	#endregion
}
