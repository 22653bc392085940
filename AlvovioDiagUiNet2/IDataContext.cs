namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Raised by a form or user control after its data context (its view model) changed.
    /// </summary>
    public delegate void DataContextChangedEventHandler(object sender);

    /// <summary>
    /// A form or user control that holds its view model. View models made through FormViewModel,
    /// UserControlViewModel or WizPageViewModel set themselves as the data context of their
    /// control; the control then hands its parts (panels, labels, buttons) to the view model.
    /// </summary>
    public interface IDataContext
    {
        object DataContext { get; set; }
    }
}
