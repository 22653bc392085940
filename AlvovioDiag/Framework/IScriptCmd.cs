/*
 * Declares a script command that takes any object and returns an object.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public interface IScriptCmd
    {
        object Run(object obj);
    }
}
