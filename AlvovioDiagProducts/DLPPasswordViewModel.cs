/*
 * Ties the DLPPasswordUi control to the generic control-holding view model.
 */
namespace Alvovio.Diag.Products
{
	public class DLPPasswordViewModel : UserControlViewModel2<DLPPasswordUi>
	{
        public DLPPasswordViewModel()
        { }
    }
}
