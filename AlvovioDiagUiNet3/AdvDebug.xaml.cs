/*
 * Hosts another view model's control inside a dialog window: AdvDebugViewModel puts that control
 * into the window's Panel once the window loads, and the OK button closes the dialog with a true
 * result.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
	public partial class AdvDebug : Window
	{
		public AdvDebug()
		{
			InitializeComponent();
		}

		void Button_OK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}
	}

	class AdvDebugViewModel : WindowViewModel<AdvDebug>
	{
		Ui.ViewModel _ViewModel;

		internal AdvDebugViewModel(Ui.ViewModel viewModel)
		{
			_ViewModel = viewModel;
			Loaded += new ViewModelEventHandler(AdvDebugViewModel_Loaded);
		}

		void AdvDebugViewModel_Loaded(object sender, object eventArgs)
		{
			((AdvDebug)Control).Panel.Children.Clear();
			((AdvDebug)Control).Panel.Children.Add(_ViewModel.Control as UIElement);
		}
	}
}
