namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// What a view can export through the Export menu.
    /// </summary>
    public enum ExportableViewOptions
    {
        SaveTable,
        SaveRows,
        SaveSelectedItems,
        OpenItemInApp,
        SaveText,
        SaveSelectedText,
    }

    /// <summary>
    /// How an Export menu item shows for the view: hidden, shown but disabled, or usable.
    /// </summary>
    public enum ExportOptionAvailability
    {
        Hide,
        Disable,
        Enable,
    }

    /// <summary>
    /// A view that offers export options; the application hooks it to the Export menu while it
    /// is active.
    /// </summary>
    public interface IExportableView
    {
        ExportOptionAvailability GetExportOptionAvailability(ExportableViewOptions option);
    }
}
