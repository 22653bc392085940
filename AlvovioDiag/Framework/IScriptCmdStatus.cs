/*
 * Exposes a command's database, its source name, and whether it can run.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Framework
{
    public interface IScriptCmdStatus
    {
        Db Db { get; }
        bool CanRun { get;  }
        ObjectName Source { get;  }
    }
}
