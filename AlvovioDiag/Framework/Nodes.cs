/*
 * Gives script nodes a parent link and an upward search over it, so any node can reach its
 * enclosing ScriptRoot and, through it, the root's item list, short name and product. CmdNode adds
 * run state and a source name for the commands built on it.
 */
namespace Alvovio.Diag.Framework {
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Alvovio.Diag.Tables;

    public abstract class Node : INode {
        private INode _Parent;

        public INode GetParent() {
            return _Parent;
        }

        public void SetParent(INode parent) {
            _Parent = parent;
        }

        public ScriptRoot GetScriptRoot() {
            return FindAncestor<ScriptRoot>();
        }

        public Node() { }

        public Node(INode parent) : this()  {
            _Parent = parent;
        }

        /// <summary>
        /// The walk starts at the parent, never at the node itself, and returns the nearest
        /// ancestor of type T, or null once the top of the chain is passed.
        /// </summary>
        public T TryFindAncestor<T>() where T : Node {
            for (INode curNode = GetParent(); curNode != null; curNode = curNode.GetParent()) {
                T tNode = curNode as T;
                if (tNode != null)
                    return tNode;
            }
            return null;
        }

        /// <summary>
        /// Unlike TryFindAncestor this throws NodeNotFoundException, so GetScriptRoot throws on a
        /// node with no ScriptRoot above it.
        /// </summary>
        public T FindAncestor<T>() where T : Node {
            T node = TryFindAncestor<T>();
            if (node == null)
                throw new NodeNotFoundException("Ancestor does not exist.");
            return node;
        }

    }


    public abstract class CmdNode : Node {

        [XmlIgnore]
        public bool CanRun { get; set; }

        ObjectName _Source;
        [XmlIgnore]
        public virtual ObjectName Source {
            get {
                // With no source set, each read builds a new ObjectName from this node.
                return _Source ?? new ObjectName(this);
            }
            internal set {
                _Source = value;
            }
        }

        [XmlIgnore]
        public string Name { get; set; }

        [XmlIgnore]
        public Dictionary<string, ScriptItem> ScriptItemList {
            get {
                return GetScriptRoot().GetScriptItemList();
            }
        }

        public string ShortName {
            get {
                // A node outside a script root yields an empty string here instead of the
                // exception GetScriptRoot throws; ScriptItemList has no such guard.
                try { return GetScriptRoot().ShortName; } catch (Exception) { return ""; }
            }
        }
        public string ForProduct {
            get {
                try { return GetScriptRoot().ForProduct; } catch (Exception) { return ""; }
            }
        }

        protected CmdNode() {
            Init();
        }

        public CmdNode(INode parent)
            : base(parent) {
        }

        private void Init() {
            CanRun = true;
        }

        public void SetSource(ObjectName source) {
            Source = source;
        }
    }

}
