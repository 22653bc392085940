/*
 * View model for WindowMenu that creates the menu model when the Created event fires, registers
 * itself as the application's MenuApp, and relocalizes every menu whenever the application
 * language changes.
 */
using System.Collections.ObjectModel;

using Alvovio.Diag.Framework;
using static Alvovio.Diag.Ui.ViewModel;

namespace Alvovio.Diag.Ui.Net3
{
    public class WindowMenuViewModel : UserControlViewModel<WindowMenu>
    {
        WindowMenuModel m_WindowMenuModel = null;

        public ObservableCollection<WindowMenuItem> WindowMenuList
        {
            // Null until Created has run; AddMenu and GetWindowMenuItem also need the model to
            // exist.
            get { return m_WindowMenuModel == null ? null : m_WindowMenuModel.WindowMenuList; }
        }

        internal WindowMenuViewModel(WindowMenu windowMenu) : base(windowMenu)
        {
            Created += new ViewModelEventHandler(WindowMenuViewModel_Created);
        }

        void WindowMenuViewModel_Created(object sender, object eventArgs)
        {
            m_WindowMenuModel = new WindowMenuModel();
            OnPropertyChanged("WindowMenuList");
            (AppUi.Current as AppUi3).MenuApp = this;
            App.Current.IsoChanged += new App.IsoChangeEventHandler(Current_IsoChanged);
        }

        void Current_IsoChanged(string iso)
        {
            // SetMenuText reads the language from App.Current.Iso rather than from the iso
            // argument.
            m_WindowMenuModel.SetMenuText();
        }

        public void AddMenu(MenuHandler menuHandler)
        {
            m_WindowMenuModel.CreateMenu(menuHandler);
            // Headers are localized even when CreateMenu skipped a duplicate name.
            m_WindowMenuModel.SetMenuText();
            OnPropertyChanged("WindowMenuList");            
        }

        public WindowMenuItem GetWindowMenuItem(string menuName)
        {
            return m_WindowMenuModel.GetWindowMenuItem(menuName);
        }
    }
}
