namespace Alvovio.Diag.Framework
{
   /// <summary>
   /// A single executable script statement that sits in the statement tree.
   /// </summary>
   public interface IStatement : INode
    {
        /// <summary>
        /// Run a query or command
        /// </summary>
        /// <returns>the return value, will depend on what was ran</returns>
        /// <remarks>For now, the return value is an objectname, but we will change
        /// this to another value, if needed</remarks>
        object Execute();
    }
}
