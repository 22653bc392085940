namespace Alvovio.Diag.Framework {
    using System;

    /// <summary>
    /// Thrown by Node.FindAncestor when no ancestor of the asked type exists, e.g. a statement
    /// that is not inside a ScriptRoot tree.
    /// </summary>
    [Serializable]
    public class NodeNotFoundException : Exception {
        public NodeNotFoundException(string message)
            : base(message) {
        }
    }
}
