/*
 * Tree node for a view: children, a parent set only inside the class, a source name, and an
 * attached object with its assembly file.
 */
using System.Collections.ObjectModel;
using Alvovio.Diag.Tables;
using System.Windows.Markup;

namespace Alvovio.Diag.Framework
{
    public class View
    {
        public Collection<View> Children { get; private set; }

        public View Parent { get; private set; }
        public ObjectName Source { get; set; }

        public object ViewObject { get; set; }
        public string ViewObjectAssemblyFile { get; set; }

        public View()
        {
        }
    }
}
