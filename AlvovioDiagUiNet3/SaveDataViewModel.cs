/*
 * Describes the last wizard page, where collected data is saved; Back is hidden and Next exits.
 * Before leaving, if the page's SaveReport view model reports nothing saved, the user must
 * confirm, and answering No keeps the wizard on this page.
 */
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
	class SaveDataViewModel : WizPageViewModel<SaveData>
	{
		public override string DisplayName
		{
			get
			{
				return "Save Data";
			}
		}

		public override string Title
		{
			get
			{
				return "Save the collected data";
			}
		}

		public override bool IsBackVisible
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
				return true;
			}
		}

		internal SaveDataViewModel()
		{
		}

		public override bool IsNextPageOk
		{
			get
			{
				if (!(((SaveData)Control).SaveReport.DataContext as SaveReportViewModel).IsSaved)
				{
					if (MessageBox.Show("Are you sure that you want to exit without saving the collected data?", "", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.No)
					{
						return false;
					}
				}

				return true;
			}
		}
	}
}
