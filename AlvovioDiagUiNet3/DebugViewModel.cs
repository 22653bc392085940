/*
 * Runs the wizard page that turns product debugging on and decides whether it must be turned off
 * again. On load it either finishes a run that came back from a reboot, or asks the product page
 * to enable debugging, which may call for a reboot. In that case Next becomes Reboot and leaves
 * the wizard. Leaving the page by Back, by Next or by closing the app always passes through
 * AppUi_Closing, which disables debugging unless the user agreed to reboot.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using System;

namespace Alvovio.Diag.Ui.Net3
{
	class DebugViewModel : WizPageViewModel<Debug>
	{
		/// <summary>
		/// True after coming back from the reboot; it is passed to DisableDebug when the page is
		/// left.
		/// </summary>
		bool _IsDebugOnly;
		bool _IsRebootClosingApp;
		string _StatusText;
		public bool IsRebootMode
        {
			get;private set;
        }
		public override string DisplayName
		{
			get
			{
				return "Enable Debug";
			}
		}

		public override SdScrollBarVisibility HorizontalScrollBar
		{
			get
			{
				return SdScrollBarVisibility.Visible;
			}
		}

		public override string Title
		{
			get
			{
				return "Enable Product Debugging";
			}
		}

		public override bool IsBackEnabled
		{
			get
			{
				return false;
			}
		}

        public override bool IsNextPageExit 
		{                                     
			get
			{
				return IsRebootMode;
			}
		}

		public string StatusText
		{
			get
			{
				return _StatusText;
			}
			set
			{
				_StatusText = value;
				OnPropertyChanged("StatusText");
			}
		}

		public DebugViewModel()
		{
			StatusText = "Enabling debugging.";
			IsRebootMode = false;
			Loaded += new ViewModelEventHandler(DebugViewModel_Loaded);
			Unloaded += new ViewModelEventHandler(DebugViewModel_Unloaded);
		}

		public override bool IsPrevPageOk
		{
			get
			{
				AppUi_Closing(this, null);
				return true;
			}
		}

		void DebugViewModel_Unloaded(object sender, object eventArgs)
		{
			Alvovio.Diag.Ui.AppUi.Current.Closing -= new EventHandler(AppUi_Closing);
		}

		void DebugViewModel_Loaded(object sender, object eventArgs)
		{
			Alvovio.Diag.Ui.AppUi.Current.Closing += new EventHandler(AppUi_Closing);

			if (AppUi.Current.RebootState == AppUi.RebootType.DEBUG)
			{
				StatusText = "Returned from a reboot after enabling debugging.";
				_IsDebugOnly = true;
				//reset reboot flag
				AppUi.Current.ClearReboot();
				//clean up .7z key file that was generated for reboot enabling
				App.Current.Sdb.CreateKeyOut7Z(null, false);
			}
			else
			{
				SelectProductViewModel spvm = Wiz.FindPage<SelectProductViewModel>() as SelectProductViewModel;
				if (spvm != null)
				{
					// The |= keeps reboot mode on once any call has asked for it.
					IsRebootMode |= spvm.EnableDebug();
					if (IsRebootMode)
					{
						Wiz.FindButton(WizButton.ButtonType.NEXT).Text = "Reboot";
					}
					else
					{
						Wiz.FindButton(WizButton.ButtonType.NEXT).Text = "Next";
					}
				}
				StatusText = "Debugging is enabled.";
				OnPropertyChanged("IsRebootMode");
			}
		}

		/// <summary>
		/// Removes itself from Closing first, so a later app close after Back or Next does not
		/// disable debugging a second time.
		/// </summary>
		void AppUi_Closing(object sender, EventArgs e)
		{
			Alvovio.Diag.Ui.AppUi.Current.Closing -= new EventHandler(AppUi_Closing);

			if (!_IsRebootClosingApp)
			{
				SelectProductViewModel spvm = Wiz.FindPage<SelectProductViewModel>() as SelectProductViewModel;
				if (spvm != null)
				{
					spvm.DisableDebug(_IsDebugOnly);
				}
			}
		}

		public override bool IsNextPageOk
		{
			get
			{
				if (IsRebootMode)
				{
					if (System.Windows.MessageBox.Show("You have selected an option which requires the system to reboot." + Environment.NewLine +
						"Do you want to reboot the computer and continue from the current state?", "", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
					{
						AppUi.Current.EnableReboot(AppUi.RebootType.DEBUG, true);
						// This makes AppUi_Closing skip DisableDebug, so debugging stays enabled
						// across the reboot; answering No leaves the flag false and debugging is
						// turned off.
						_IsRebootClosingApp = true;
					}
				}

				AppUi_Closing(this, null);
				return true;
			}
		}
	}
}
