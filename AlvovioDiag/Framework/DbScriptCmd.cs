/*
 * Offers an internal static call taking a database, row id and command status.
 */
namespace Alvovio.Diag.Framework
{
    class DbScriptCmd
    {
        internal static void UpdateRunStatus(Db db, long rowId, Alvovio.Diag.Tables.SdCmdTbl.Status status)
        {
        }
    }
}
