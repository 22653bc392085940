/*
 * Lays out the products view as two group boxes docked at the top, Alvovio and non-Alvovio, and
 * splits the control's height between them on every resize. Created builds both boxes, hooks
 * Resize, then checks each installed product. Created must run before any resize, because
 * Products_Resize indexes PGBVMList. SelectedProductList must be assigned before Created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
	internal class ProductsViewModel : UserControlViewModel<Products>
	{

		#region Properties
		internal BindingList<Alvovio.Diag.Ui.Product> SelectedProductList { get; set; }
		internal BindingList<Alvovio.Diag.Ui.Product> InstalledProductList { get; set; }
		public event EventHandler ProductSelectionChanged;
		private List<ProductGroupBoxViewModel> PGBVMList;
		public int ProductHight { get; set; }
		#endregion

		#region C'Tors
		internal ProductsViewModel(Products products)
			: base(products)
		{

		}
		#endregion
		#region Functions
		#region EventLanders
		internal void Created()
		{
			// The Alvovio group is created first, so it sits at index 0 of PGBVMList and the other
			// group at index 1.
			int height = (Control as Products).Height;
			PGBVMList = new List<ProductGroupBoxViewModel>();
			CreateGroupBox(Alvovio.Diag.Ui.Product.WhereType.Alvovio);
			CreateGroupBox(Alvovio.Diag.Ui.Product.WhereType.NonAlvovio);
			(Control as Products).Resize += new System.EventHandler(this.Products_Resize);
			SelectInstalled();
		}
		private void CreateGroupBox(Alvovio.Diag.Ui.Product.WhereType productType)
		{
		ProductGroupBoxViewModel pvm = new ProductGroupBoxViewModel(this, productType);
		PGBVMList.Add(pvm);
		SdUserControl sdUserControl = pvm.Control as SdUserControl;
		sdUserControl.Name = productType.ToString();
		sdUserControl.Dock = System.Windows.Forms.DockStyle.Top;
		(Control as Products).Controls.Add(sdUserControl);
		}
		/// <summary>
		/// The non-Alvovio box (index 1) asks for half the height and the Alvovio box (index 0)
		/// gets the remainder. For example, with a height of 400, if SetHeight returns 150, the
		/// Alvovio box gets 250.
		/// </summary>
		public void Products_Resize(object sender, System.EventArgs evenrArgs) {
			this.ProductHight = (Control as Products).Height;

			ProductGroupBoxViewModel pwvmShordProducts = this.PGBVMList[1];
			int shortPGBHeight = pwvmShordProducts.SetHeight(this.ProductHight / 2);
			ProductGroupBoxViewModel pwvmLongProducts = this.PGBVMList[0];
			pwvmLongProducts.SetHeight(this.ProductHight - shortPGBHeight);
		}
		#endregion
		internal void OnProductSelectionChanged()
		{
			// The event is raised with null arguments; with no subscribers nothing happens.
			if (ProductSelectionChanged != null)
				ProductSelectionChanged(this, null);
		}
		private void SelectInstalled()
		{
			// Only products with Installed status are set checked; all others keep their current
			// state.
			foreach (Product product in this.SelectedProductList)
			{
				if (product.Status == SdProdTbl.ProductStatus.Installed)
				{
					product.IsChecked = true;
				}
			}
		}
		#endregion
	}
}
