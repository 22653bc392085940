/*
 * Holds a pair of untyped defaults, one for the on state and one for the off state, exactly as
 * given.
 */
using System;

namespace Alvovio.Diag.Ui
{
    public class RegValueDefaults
    {
        public Object DefaultOn { get; set; }
        public Object DefaultOff { get; set; }

        public RegValueDefaults(Object defaultOn, Object defaultOff)
        {
            DefaultOn = defaultOn;
            DefaultOff = defaultOff;
        }
    }
}
