/*
 * Declares a statement that holds an ordered collection of child statements.
 */
namespace Alvovio.Diag.Framework
{
    public interface ICompoundStatement : IStatement, INode
    {
        NodeCollection<IStatement> Statements { get; }
    }
}
