using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// A tool the user can run from the UI (Power Eraser, Load Point Analysis): Display shows
    /// its window and gives back how it ended.
    /// </summary>
    internal abstract class ToolModel
    {
        /// <summary>
        /// Set once the tool's window has been shown.
        /// </summary>
        public bool HasRun { get; private set; }

        /// <summary>
        /// Shows the tool modally and returns its final result.
        /// </summary>
        public FinalResultType Display()
        {
            SMRUiViewModel viewModel = CreateViewModel();
            viewModel.ShowDialog();
            HasRun = true;
            return viewModel.FinalResult;
        }

        protected abstract SMRUiViewModel CreateViewModel();
    }

    /// <summary>
    /// Alvovio Power Eraser.
    /// </summary>
    internal class SPEToolModel : ToolModel
    {
        protected override SMRUiViewModel CreateViewModel()
        {
            return new SPEUiViewModel();
        }
    }

    /// <summary>
    /// Load Point Analysis.
    /// </summary>
    internal class LPAToolModel : ToolModel
    {
        protected override SMRUiViewModel CreateViewModel()
        {
            return new LPAUiViewModel();
        }
    }
}
