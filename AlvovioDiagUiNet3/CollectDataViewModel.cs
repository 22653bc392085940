/*
 * Drives the wizard page that runs data collection. On load it locks the wizard buttons, turns on
 * the scans for the products chosen on the product page, and starts the script engine. When the
 * engine reports it is done, the page fills empty documents from the database, unlocks the buttons
 * and moves to the next page by itself.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
	class CollectDataViewModel : WizPageViewModel<CollectData>
	{
		public override string DisplayName
		{
			get
			{
				return "Collect Data";
			}
		}

		public override string Title
		{
			get
			{
				return "Collecting data for selected products";
			}
		}

		public override bool IsBackEnabled
		{
			get
			{
				return false;
			}
		}

		public Progress Overall
		{
			get
			{
				return App.Current.ProgressOverall;
			}
		}

		public Progress SubItems
		{
			get
			{
				return App.Current.ProgressSubItem;
			}
		}

		public override SdScrollBarVisibility HorizontalScrollBar
		{
			get
			{
				return SdScrollBarVisibility.Visible;
			}
		}

		internal CollectDataViewModel()
		{
			Loaded += new ViewModelEventHandler(CollectDataViewModel_Loaded);
		}

		void CollectDataViewModel_Loaded(object sender, object eventArgs)
		{
			Wiz.DisableButtons();

			//enable appropriate scans for selected products
			SelectProductViewModel spvm = Wiz.FindPage<SelectProductViewModel>() as SelectProductViewModel;
			if (spvm != null)
				spvm.EnableScans();

			ScriptEngine.Current.Done += new ScriptEngine.DoneEventHandler(ScriptEngineDone);
			ScriptEngine.Current.Start();
		}

		void ScriptEngineDone()
		{
            // Unhooks first, so the handler runs once per start and does not stack up if the page
            // is loaded again.
            ScriptEngine.Current.Done -= new ScriptEngine.DoneEventHandler(ScriptEngineDone);

			using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
			{
				FlowDoc3.UpdateEmptyDocs(db);
			}

			Wiz.EnableButtons();
			Wiz.NextButton();
		}
	}
}
