/*
 * Declares a tree node that can read and replace its parent link.
 */
namespace Alvovio.Diag.Framework
{
    public interface INode
    {
        INode GetParent();
        void SetParent(INode parent);
    }
}
