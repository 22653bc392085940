/*
 * Builds and owns the top-level window menus: each MenuHandler's Names become a root
 * WindowMenuItem with children and separators, the root is wired to the handler's open command and
 * stored in WindowMenuList, and the handler is kept in every item's Tag so headers can be
 * localized later through it.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class WindowMenuModel
    {
        public ObservableCollection<WindowMenuItem> WindowMenuList { get; private set; }

        public WindowMenuModel()
        {
            WindowMenuList = new ObservableCollection<WindowMenuItem>();
        }

        public void CreateMenu(MenuHandler menuHandler)
        {
            // A root with the same name already present makes the call a no-op, so the handler's
            // WindowMenuItem stays unset and InitMenuItems is not called.
            if (GetWindowMenuItem(menuHandler.Names[0]) != null)
            {
                return;
            }

            WindowMenuItem windowMenuItem = CreateMenuItem(menuHandler, 0);
            windowMenuItem.SubmenuOpened += new RoutedEventHandler(menuOpen_Click);
            // This replaces the MenuClickCommand that CreateMenuItem assigned to the root.
            windowMenuItem.Command = menuHandler.MenuOpenCommand;
            menuHandler.WindowMenuItem = windowMenuItem;
            // E.g. Names {"View", "A", "Separator", "B"} gives root View with children A, a
            // separator and B.
            for (int i = 1; i < menuHandler.Names.Length; i++)
            {
                if (menuHandler.Names[i].Equals(MenuHandler.SeparatorName))
                {
                    windowMenuItem.Items.Add(new Separator());
                }
                else
                {
                    windowMenuItem.Items.Add(CreateMenuItem(menuHandler, i));
                }
            }

            // Runs after the root and children exist and WindowMenuItem is set, so overrides can
            // reach the built items.
            menuHandler.InitMenuItems();
            WindowMenuList.Add(windowMenuItem);            
        }

        void menuOpen_Click(object sender, RoutedEventArgs e)
        {
            WindowMenuItem menuItem = sender as WindowMenuItem;
            if (menuItem != null && menuItem.Command != null)
            {
                menuItem.Command.Execute(sender);
            }            
        }

        WindowMenuItem CreateMenuItem(MenuHandler menuHandler, int index)
        {
            WindowMenuItem menuItem = new WindowMenuItem();
            menuItem.Name = menuHandler.Names[index];
            menuItem.Header = menuHandler.Names[index];
            menuItem.IsChecked = false;
            menuItem.IsEnabled = true;
            menuItem.Command = menuHandler.MenuClickCommand;
            // Passing the item itself lets one shared click command tell which entry was chosen;
            // the header stays the raw name until SetMenuText runs.
            menuItem.CommandParameter = menuItem;
            menuItem.Tag = menuHandler;
            return menuItem;
        }

        public void SetMenuText()
        {
            string iso = App.Current.Iso;
            using (DbLang dbLang = App.Current.OpenDbLang(new ObjectName()))
            {
                foreach (WindowMenuItem windowMenuItem in WindowMenuList)
                {
                    (windowMenuItem.Tag as MenuHandler).SetMenuText(dbLang, iso);
                }
            }
        }

        public WindowMenuItem GetWindowMenuItem(string name)
        {
            foreach (WindowMenuItem item in WindowMenuList)
            {
                if (item.Name.Equals(name))
                {
                    return item;
                }
            }

            return null;
        }
    }
}
