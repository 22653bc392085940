/*
 * Declares a command that runs directly against a database and a source object name.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public interface IDirectScriptCmd
    {
        bool RunScriptCmd(Db db, ObjectName source);
    }
}
