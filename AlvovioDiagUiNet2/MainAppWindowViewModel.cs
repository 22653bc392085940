/*
 * Collapses and restores the product selection pane. Init saves the current splitter position as
 * the expanded width, and each toolbar click toggles between that width and zero.
 */
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    // MainAppWindowViewModel<MainAppWindow>
    internal class MainAppWindowViewModel : UserControlViewModel<MainAppWindow>
    {
        /// 
        /// Auto-properities
        /// 
        internal Panel ProductEdge { get; set; }
        internal Label ProductEdgeLabel { get; set; }
        internal SplitContainer SplitContainer { get; set; }

        /// 
        /// Backing Fields
        /// 
        private bool _IsProductSelectionExpanded = true;
        private int _SplitterDistanceExpanded;

        /// 
        /// Create/Init/Destroy Methods
        /// 
        internal void Init()
        {
            // Init must run before the first click, or restoring the pane would set the splitter
            // to the field's default of 0.
            _SplitterDistanceExpanded = SplitContainer.SplitterDistance;
        }

        /// 
        /// Misc Command Methods
        /// 
        internal void ToolStrip_Click()
        {
            // Starting expanded, the first click collapses the pane to 0 and shows ">", and the
            // second restores the saved width and shows "<".
            _IsProductSelectionExpanded = (_IsProductSelectionExpanded) ? false : true;
            SplitContainer.SplitterDistance = _IsProductSelectionExpanded ? _SplitterDistanceExpanded : 0;
            ProductEdgeLabel.Text = _IsProductSelectionExpanded ? "<" : ">";
        }
    }
}
