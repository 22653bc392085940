/*
 * Holds two flags for one scan option: whether it is selected and whether it has run. Both start
 * false unless a selection is passed.
 */
namespace Alvovio.Diag.Ui
{
    public class LpScanBool
    {
        public bool IsSelected { get; set; }
        public bool HasRun { get; set; }

        public LpScanBool()
        {
            IsSelected = false;
            HasRun = false;
        }

        public LpScanBool(bool isSelected)
            : this()
        {
            IsSelected = isSelected;
        }
    }
}
