/*
 * Builds a report page for one menu button. The page has five tabs: Success, Failure, Progress,
 * Cancel, and one tab with no status. The button's sub-commands select a tab by status name.
 */
using System;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
	internal class TabReportViewModel : UserControlViewModel<TabReport>
	{
		internal TabControl TabControl { get;  set; }
		private AppUi.Button _Button;
		internal TabReportViewModel(AppUi.Button button)
		{
			_Button = button;
			// The menu key is the button enum name, so each report button gets its own tab set; the
			// button shows the name of the page.
			MenuButton menu = new MenuButton(this, 0, button, (button == AppUi.Button.ValidationReports) ? "Validations" : "Reports"
				,"Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24.png"
				,"Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24_gray.png");
			menu.SubCommand += new EventHandler<MenuButtonArgs>(TabReportViewModel_SubCommand);
			// TabControl must already be set when the constructor reaches this call.
			TabReportViewModel_Created();
		}

		internal TabReportViewModel(TabReport tabReport)
			: base(tabReport)
		{
		}

		/// <summary>
		/// Tabs are added only when the control is empty, so repeated calls make no duplicates. The
		/// order of the adds fixes the indexes used by the sub-command handler.
		/// </summary>
		internal void TabReportViewModel_Created()
		{
			if (TabControl.Controls.Count == 0)
			{//This is needed for reloading ToolTabs
				TabControl.Controls.Add(new TabForReportViewModel(_Button, SdRptTbl.StatusType.Success).TabPage);
				TabControl.Controls.Add(new TabForReportViewModel(_Button, SdRptTbl.StatusType.Failure).TabPage);
				TabControl.Controls.Add(new TabForReportViewModel(_Button, SdRptTbl.StatusType.Progress).TabPage);
				TabControl.Controls.Add(new TabForReportViewModel(_Button, SdRptTbl.StatusType.Cancel).TabPage);
				TabControl.Controls.Add(new TabForReportViewModel(_Button).TabPage);
			}
		}

		private void TabReportViewModel_SubCommand(object sender, MenuButtonArgs e)
		{
			if (TabControl.Controls.Count == 0)
				TabReportViewModel_Created();
			int index = 4;
			// The sub-command string is parsed into a status. For example, "Failure" gives index
			// 1, and any status outside the four named cases falls to index 4, the tab with no
			// status.
			SdRptTbl.StatusType status = SdConvert.GetEnumItem<SdRptTbl.StatusType>(e.SubCommand);
			switch (status)
			{
				case SdRptTbl.StatusType.Success:
					index = 0;
					break;
				case SdRptTbl.StatusType.Failure:
					index = 1;
					break;
				case SdRptTbl.StatusType.Progress:
					index = 2;
					break;
				case SdRptTbl.StatusType.Cancel:
					index = 3;
					break;
				default:
					index = 4;
					break;
			}
			TabControl.SelectedIndex = index;
		}
	}
}
