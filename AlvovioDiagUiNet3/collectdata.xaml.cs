/*
 * Pairs the collect-data page's control with a generic base that ties any wizard page control to
 * its view model. On construction the base creates the control of type T, which needs a public
 * parameterless constructor. It then makes itself the control's DataContext, so the page's
 * bindings reach the view model, and forwards the control's Loaded and Unloaded events to
 * ControlLoaded and ControlUnloaded.
 */
using System;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
	public partial class CollectData : UserControl
	{
		public CollectData()
		{
			this.InitializeComponent();
		}
	}

	class WizPageViewModel<T> : WizPageViewModel where T : UserControl
	{
		T _UserControl;
		public override object Control
		{
			get
			{
				return _UserControl;
			}
		}
		public override string DisplayName
		{
			get
			{
				return string.Empty;
			}
		}

		public override string Title
		{
			get
			{
				return string.Empty;
			}
		}

		internal WizPageViewModel()
		{
			// Runs before a derived constructor body, so pages such as CollectDataViewModel hook
			// their own Loaded after this wiring is done.
			_UserControl = Activator.CreateInstance(typeof(T)) as T;
			Init();
		}

		void Init()
		{
			_UserControl.DataContext = this;

			HookEvents();
		}

		void HookEvents()
		{
			if (typeof(UserControl).IsAssignableFrom(Control.GetType()))
			{
				((UserControl)Control).Loaded += new System.Windows.RoutedEventHandler(ViewModel_Loaded);
				((UserControl)Control).Unloaded += new System.Windows.RoutedEventHandler(ViewModel_Unloaded);
			}
			else if (typeof(System.Windows.Window).IsAssignableFrom(Control.GetType()))
			{
				((System.Windows.Window)Control).Loaded += new System.Windows.RoutedEventHandler(ViewModel_Loaded);
				((System.Windows.Window)Control).Unloaded += new System.Windows.RoutedEventHandler(ViewModel_Unloaded);
			}
		}

		void ViewModel_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			ControlUnloaded(sender, e);
		}

		void ViewModel_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			ControlLoaded(sender, e);
		}
	}
}
