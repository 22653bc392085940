/*
 * Runs a list of child statements in order as one statement. Both constructors create Statements
 * with this node as parent, and OnExecute executes each child in turn, then returns null.
 */
using System.Windows.Markup;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Child elements written inside this element in markup are added to Statements.
    /// </summary>
    [ContentProperty("Statements")]
    public abstract class CompoundStatement : Statement, ICompoundStatement
    {
        #region Constructors
        protected CompoundStatement()
        {
            Statements = new NodeCollection<IStatement>(this);
        }

        protected CompoundStatement(INode parent)
            : base(parent)
        {
            Statements = new NodeCollection<IStatement>(this);
        }
        #endregion

        #region Content
        public NodeCollection<IStatement> Statements { get; private set; }
        #endregion

        #region Overrides
        public override object OnExecute()
        {
            foreach (var statement in Statements)
            {
                statement.Execute();
            }

            return null;
        }
        #endregion
    }
}
