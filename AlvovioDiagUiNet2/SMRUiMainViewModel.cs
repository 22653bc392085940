using System.Collections.Generic;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The home view of a Power Eraser or Load Point Analysis window: two heading lines
    /// (language keys) and the buttons of the tool.
    /// </summary>
    public abstract class SMRUiMainViewModel : UserControlViewModel<SMRUiMain>
    {
        public string Title1 { get; set; }
        public string Title2 { get; set; }

        public List<SMRHomePageButton> ButtonList { get; set; }

        /// <summary>
        /// Closes the tool's window.
        /// </summary>
        public abstract void Exit();
    }
}
