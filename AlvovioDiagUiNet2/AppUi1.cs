/*
 * Extends AppUi with a MenuButtons collection that is created in the constructor, and a Loaded
 * event raised through OnLoaded. Its FillProductList hides the base member and forwards to it. The
 * other classes here reach this instance by casting AppUi.Current to AppUi1.
 */
using System;
using System.Windows.Forms;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui.Net2;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Constructor, menu buttons and Loaded event.
    /// </summary>
    public abstract class AppUi1 : AppUi
    {
        public delegate void NewUiDelegate();

        public event EventHandler Loaded;

        public MenuButtons MenuButtons { get; private set; }

        internal ProductsViewModel ProductsViewUi { get; set; }

        internal MainAppWindowViewModel MainAppUi { get; set; }

        protected AppUi1()
        {
            MenuButtons = new MenuButtons();
        }

        #region Methods

        public abstract void CreateMenuButtons();

        public void CreateSingleton()
        {
        }

        public NewUiDelegate CreateNewUiFn { get; set; }

        /// <summary>
        /// Passes null as the event arguments, so Loaded handlers must not read them.
        /// </summary>
        public void OnLoaded(object sender)
        {
            if (Loaded != null)
                Loaded(sender, null);
        }

        public new void FillProductList()
        {
            base.FillProductList();
        }
        #endregion
    }
}
