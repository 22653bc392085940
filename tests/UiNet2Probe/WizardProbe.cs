using System;
using System.Linq;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.Net2;

namespace Alvovio.Diag.Tests
{
	/// <summary>
	/// The step "wizard PRODUCT...": the start with -wizprod (Program.Main's RunMode.Wizard, under a display), driven as a
	/// user would: Next on the welcome page, on the product page every Scan box cleared and Next, then the products named
	/// (by their display names) ticked and Next, the scan options continued. "page: " and the page shown after each Next
	/// on the product page, then "report: " and the short name of each product with a report in the session.
	/// </summary>
	static class WizardProbe
	{
		internal static int Run(string[] args)
		{
			Probe.Start("-wizprod");
			BrileRoUi2.Current.FillProductList();
			// WizProd.Create.
			Wiz<WizUiViewModel> wiz = new Wiz<WizUiViewModel>();
			Form form = wiz.UiViewModel.Control as Form;

			// A timer of its own goes on ticking inside the scan's dialogs: the scan options are continued there.
			Timer options = new Timer { Interval = 200 };
			options.Tick += (sender, e) =>
			{
				foreach (Form open in Application.OpenForms.OfType<ScanOptions>().ToList())
				{
					open.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<Button>()).First(b => b.Text == "Continue").PerformClick();
				}
			};
			options.Start();
			Timer timer = new Timer { Interval = 200 };
			int step = 0;
			timer.Tick += (sender, e) =>
			{
				if (step++ == 0)
				{
					wiz.NextButton();
				}
				else if (step == 3)
				{
					DataGridView grid = ((PageProductViewModel)wiz.CurrentPage).DataGridView;
					foreach (int round in new[] { 0, 1 })
					{
						foreach (DataGridViewRow row in grid.Rows)
						{
							ProductModel product = (ProductModel)row.DataBoundItem;
							product.IsScan = round == 1 && args.Contains(product.ProductName);
						}
						wiz.NextButton();
						Console.WriteLine("page: " + wiz.CurrentPage.DisplayName);
					}
					timer.Stop();
					form.Close();
				}
			};
			timer.Start();
			Application.Run(form);

			using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
			{
				foreach (string shortName in TableRow<SdRpt, SdRptTbl>.LookupList(db).Select(r => r.ShortName).Distinct())
				{
					Console.WriteLine("report: " + shortName);
				}
			}
			Probe.End();
			return 0;
		}
	}
}
