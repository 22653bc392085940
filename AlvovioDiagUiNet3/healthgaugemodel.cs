/*
 * Holds one usage percentage, set in the constructor, and derives from it a free share and a
 * colour name using an error threshold and a warning threshold.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class HealthGaugeModel
    {
        private int m_percentError { get; set; }
        private int m_percentWarning { get; set; }

        public int UsedPercent { get; private set; }
        public int FreePercent { get; private set; }
        public string UsedColor { get; private set; }
        public string PercentText
        {
            get
            {
                return (UsedPercent.ToString() + "%");
            }
        }

        public HealthGaugeModel(int usedPercent, int percentError, int percentWarning)
        {
            this.UsedPercent = usedPercent;
            this.FreePercent = 100 - usedPercent;
            this.m_percentError = percentError;
            this.m_percentWarning = percentWarning;

            SetUsedColor();
        }

        /// <summary>
        /// The error threshold is checked first, so it wins when both apply, and a value equal to a
        /// threshold counts as reaching it. With error 90 and warning 75, a used value of 92 gives
        /// Red, 75 gives GoldenRod and 50 gives Green.
        /// </summary>
        private void SetUsedColor()
        {
            if (this.UsedPercent >= this.m_percentError)
            {
                this.UsedColor = "Red";
            }
            else if (this.UsedPercent >= this.m_percentWarning)
            {
                
                this.UsedColor = "GoldenRod";
            }
            else
            {
                this.UsedColor = "Green";
            }
        }
    }
}
