/*
 * Runs the main window's startup in stages. After the view model is created, it shows a
 * plugin-loading view in SymHelpPanel and waits for the AppUi1 Loaded event. It then swaps in the
 * main application view and builds the menu buttons on the next Loaded. Each stage's handler
 * unsubscribes itself, so a later Loaded reaches only the next stage. It also opens the feedback,
 * about and usefulness dialogs.
 */
using System;
using System.Windows.Forms;
using Alvovio.Help;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
	internal class MainWindowViewModel : FormViewModel<MainWindow>
	{
		#region Properties
		private StartupSymHelp				_StartupSymHelp	;
		internal System.Windows.Forms.Panel	SymHelpPanel	{get ; set;}
		internal bool						WasHelpfulDisplayed {get; private set;}
		#endregion
		#region C'Tors
		internal MainWindowViewModel(StartupSymHelp startupSymHelp)
		{
			_StartupSymHelp = startupSymHelp;
			WasHelpfulDisplayed = false;
			base.Created += new ViewModel.ViewModelEventHandler(MainWindowViewModel_Created);
		}
		/// <summary>
		/// Registers CreateUserView as the function that Plugins_Loaded calls later. SymHelpPanel
		/// must already be set when Created fires.
		/// </summary>
		private void MainWindowViewModel_Created(object sender, object eventArgs)
		{
			(AppUi.Current as AppUi1).CreateNewUiFn = new AppUi1.NewUiDelegate(CreateUserView);
			(AppUi.Current as AppUi1).Loaded += new System.EventHandler(Plugins_Loaded);
			AddToSymHelpPanel(new LoadPluginsViewModel(_StartupSymHelp).Control as System.Windows.Forms.UserControl);
		}
		#endregion
		#region Functions
		#region Plugins
		internal void Plugins_Loaded(object sender, System.EventArgs e)
		{
			// A broken .NET install ends the app here, so the remaining stages never run.
			if (SymHelp.Current.IsBrokenDotNet)
			{
			string message = LtStringEx.Format("BrokenDotNetCannotContinue_LT", new object[] { "Alvovio Diagnostic Tool" });
			LtMessageBox.Show(message, Alvovio.Help.UiNames.ThisApp);
			AppUi.Current.Shutdown();
			return;
			}
			(AppUi.Current as AppUi1).Loaded -= new System.EventHandler(Plugins_Loaded);
			(AppUi.Current as AppUi1).FillProductList();
			(AppUi.Current as AppUi1).CreateNewUiFn();
		}
		/// <summary>
		/// The handler is subscribed before MainAppWindowViewModel is created, so its Loaded
		/// reaches MainAppWindow_Loaded and the menu buttons get built.
		/// </summary>
		public void CreateUserView()
		{
			(AppUi.Current as AppUi1).Loaded += new System.EventHandler(MainAppWindow_Loaded);
			(AppUi.Current as AppUi1).MainAppUi = new MainAppWindowViewModel();
			AddToSymHelpPanel((AppUi.Current as AppUi1).MainAppUi.Control as System.Windows.Forms.UserControl);
		}
		private void MainAppWindow_Loaded(object sender, System.EventArgs e)
		{
			(AppUi.Current as AppUi1).Loaded -= new System.EventHandler(MainAppWindow_Loaded);
			(AppUi.Current as AppUi1).CreateMenuButtons();
		}
		#endregion
		/// <summary>
		/// Replaces whatever SymHelpPanel holds with one control that fills it; suspending layout
		/// lets the clear and add lay out once.
		/// </summary>
		private void AddToSymHelpPanel(System.Windows.Forms.UserControl userControl)
		{
			SymHelpPanel.SuspendLayout();
			SymHelpPanel.Controls.Clear();
			userControl.Dock = System.Windows.Forms.DockStyle.Fill;
			SymHelpPanel.Controls.Add(userControl);
			SymHelpPanel.ResumeLayout();
		}
		internal void SendFeedBack()
		{
			(new FeedbackViewModel().Control as System.Windows.Forms.Form).ShowDialog();
		}
		internal void About()
		{
			(new AboutViewModel().Control as System.Windows.Forms.Form).ShowDialog();
		}
		internal void WasToolUseful()
		{			bool isHelpful = true;
			// isHelpful starts true, so any exception while opening or reading the database leaves
			// the survey enabled.
			try
			{
				using (Db db = App.Current.Sdb.OpenDb())
				{
					isHelpful = DbVar.Get<bool>(db, "IsHelpfulDisplayed", true);
				}
			}
			catch (Exception) {}
			if(isHelpful)
			{
				try
				{
					(Control as MainWindow).Visible = false;
				}
				catch{}
				new HowHelpfulVM().ShowDialog();
			}
			// This is set even when the survey was skipped, so it records that the check ran.
			WasHelpfulDisplayed = true;
		}
		#endregion
	}
}
