/*
 * Declares a class with no state and an empty constructor.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Ui
{
    public class LpaStatus
    {
        public LpaStatus()
        {
            
        }

    }
}
