using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Script;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.WppOverride;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.SimpleDebug;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Unassigned is the first member, so it is the value of a default-initialised ExceptionType.
    /// </summary>
    public enum ExceptionType
    {
        Unassigned,
        Directory,
        FileExtension,
        FileName
    }
}
