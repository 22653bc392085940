/*
 * Declares three void members: DisableDebugCmdLine, EnableDefaultDebug taking readValues, and
 * Restore.
 */
namespace Alvovio.Diag.Products
{
    public interface IEpDebugModel
    {
        void DisableDebugCmdLine();
        void EnableDefaultDebug(bool readValues);
        void Restore();
    }
}
