/*
 * Defines four kinds, three keyed by directory, file extension or file name. Unassigned comes
 * first, so it is the default value 0.
 */
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Script;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Ui;
using static Alvovio.Diag.Ui.SimpleDebug;

namespace Alvovio.Diag.Products
{
    public enum ExceptionType
    {
        Unassigned,
        Directory,
        FileExtension,
        FileName
    }
}
