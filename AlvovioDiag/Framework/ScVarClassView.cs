/*
 * Defines a view shown by SdvData.VarClassView whose XML object is a ViewObject naming a view
 * type, paired with ScriptEngine.dll.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Framework
{
    public class ScVarClassView : SdvView
    {
        public override string DisplayedBy
        {
            get
            {
                return "SdvData.VarClassView";
            }
        }

        private string _XmlAssembly;
        public override string XmlAssembly
        {
            get { return _XmlAssembly; }
        }

        private object _XmlObject;
        public override object XmlObject
        {
            get { return _XmlObject; }
        }

        public string ObjectType { get; set; }

        /// <summary>
        /// Sets a fixed XML assembly and wraps the ObjectType argument in a new ViewObject, so each
        /// instance keeps its own object.
        /// </summary>
        public ScVarClassView(ObjectName Source, string path, string ObjectType)
        {
            this.Source = Source;
            Path = path;
            _XmlAssembly = "ScriptEngine.dll";
            _XmlObject = new ViewObject(ObjectType);
        }
    }

    public class ViewObject
    {
        public string ViewType { get; set; }

        /// <summary>
        /// Leaves ViewType null until it is assigned.
        /// </summary>
        public ViewObject()
        {
        }

        public ViewObject(string viewType)
        {
            ViewType = viewType;
        }
    }
}
