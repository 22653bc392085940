/*
 * Holds no state; the class offers only an empty parameterless constructor.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag
{
    public class RowMultiple
    {
        public RowMultiple()
        {
        }
    }
}
