namespace Alvovio.Help
{
    /// <summary>
    /// Names shown by the user interface.
    /// </summary>
    internal static class UiNames
    {
        /// <summary>
        /// The name of this tool, the caption of its message boxes.
        /// </summary>
        internal const string ThisApp = "Alvovio Diagnostic Tool";
    }
}
