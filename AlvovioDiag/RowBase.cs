/*
 * An empty class with only a parameterless constructor and no state.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag
{
    public class RowBase
    {
        public RowBase()
        {
        }
    }
}
