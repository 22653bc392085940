namespace Alvovio.Diag.Framework {
    using System.Collections.ObjectModel;

    /// <summary>
    /// The child list of a script node. Every item added, by code or by XAML loading, gets the
    /// owner as its parent, so statements can walk up to their ScriptRoot.
    /// </summary>
    public class NodeCollection<T> : Collection<T> where T : INode {
        private readonly INode _Owner;

        public NodeCollection(INode owner) {
            _Owner = owner;
        }

        protected override void InsertItem(int index, T item) {
            item.SetParent(_Owner);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item) {
            item.SetParent(_Owner);
            base.SetItem(index, item);
        }
    }
}
