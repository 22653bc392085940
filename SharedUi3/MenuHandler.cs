/*
 * Base for one top-level window menu: it holds the menu's item names and its built root item, and
 * subclasses supply the click and submenu-open commands and item setup by overriding the virtual
 * members. Localized headers are written by looking up a key built from each item's Name.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class MenuHandler
    {
        public WindowMenuItem WindowMenuItem { get; set; }
        public const string SeparatorName = "Separator";
        /// <summary>
        /// Names[0] names the top-level item and later entries its children; an entry equal to
        /// SeparatorName becomes a separator when WindowMenuModel builds the menu.
        /// </summary>
        public string[] Names { get; set; }
        
        public virtual ICommand MenuClickCommand { get { return null; } }
        protected ICommand m_menuClickCommand = null;

        public virtual ICommand MenuOpenCommand { get { return null; } }
        protected ICommand m_menuOpenCommand = null;

        public MenuHandler()
        {            
        }
        public virtual void InitMenuItems()
        { }
        public void SetMenuText(DbLang dbLang, string iso)
        {
            // Localizes the root item, then each direct child that is not a Separator; deeper
            // levels are not visited.
            SetMenuText(dbLang, iso, WindowMenuItem);
            foreach (var item in WindowMenuItem.Items)
            {
                if(!item.GetType().Equals(typeof(Separator)))
                    SetMenuText(dbLang, iso, item as WindowMenuItem);
            }
        }

        void SetMenuText(DbLang dbLang, string iso, WindowMenuItem menuItem)
        {
            string key = dbLang.AppendLT(menuItem.Name);
            menuItem.Header = dbLang.Text(key, iso);
        }

        /// <summary>
        /// Only children that are WindowMenuItems are changed; separators are skipped.
        /// </summary>
        public void SetAllIsChecked(bool isChecked)
        {
            foreach (WindowMenuItem menuItem in WindowMenuItem.Items.OfType<WindowMenuItem>())
            {
                menuItem.IsChecked = isChecked;
            }
        }

        public void SetAllIsEnabled(bool isEnabled)
        {
            foreach (WindowMenuItem menuItem in WindowMenuItem.Items.OfType<WindowMenuItem>())
            {
                menuItem.IsEnabled = isEnabled;
            }
        }
    }
}
