/*
 * Gives the Home view a menu button keyed by the Home button name, with a colored and a gray icon.
 */
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
	internal class HomeViewModel : UserControlViewModel<Home>
	{
		internal HomeViewModel()
		{
			new MenuButton(this, AppUi.Button.Home.ToString()
				,"Alvovio.Diag.Ui.Net2.Images.Home_reflective_24.png"
				,"Alvovio.Diag.Ui.Net2.Images.Home_reflective_24_gray.png");
		}
	}
}
