/*
 * Wraps a WinForms control of type T so that the ViewModel's Control property returns it. The
 * parameterless constructor creates and shows a new T only while AppUi.Current is set. Otherwise
 * Control stays null.
 */
using System;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Products
{
	public class UserControlViewModel2<T> : ViewModel 
		where T : System.Windows.Forms.Control
	{
		T _UserControl;

		public UserControlViewModel2()
		{
			if(AppUi.Current != (AppUi)null)
			{
				_UserControl = (T)Activator.CreateInstance(typeof(T));
				_UserControl.Show();
			}
		}
		
		public UserControlViewModel2(T userControl)
		{
			_UserControl = userControl;
		}
		
		public override object Control
		{
			get {
				return _UserControl;
			}
		}
	}
}
