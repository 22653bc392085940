/*
 * Shows language choices as checkable menu items and keeps the check mark in step with the current
 * language code. A click clears every check, checks the clicked item and stores its lowercased
 * name as the code, and InitMenuItems checks the item that matches the current code.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    class LangMenu : MenuHandler
    {
        static string[] m_names = { "Lang", "EN" };  // non-English language specified later

        public LangMenu()
        {
            base.Names = m_names;
        }

        public override ICommand MenuClickCommand
        {
            get
            {
                if (m_menuClickCommand == null)
                {
                    m_menuClickCommand = new RelayCommand((parm) => MenuClickCommandHandler(parm));
                }

                return m_menuClickCommand;
            }
        }

        void MenuClickCommandHandler(object windowMenuItem)
        {
            WindowMenuItem windowMenuItem2 = (windowMenuItem as WindowMenuItem);

            // Only the Lang menu itself is excluded, and any other item is taken as a language.
            // For example, an item named EN sets the code to en.
            if (windowMenuItem2.Name.Equals(m_names[0]) == false)
            {
                ClearLangChecks();
                windowMenuItem2.IsChecked = true;
                BrileRo.Current.Iso = windowMenuItem2.Name.ToLower();
            }
        }

        private void ClearLangChecks()
        {
            foreach (var node in WindowMenuItem.Items)
            {
                (node as WindowMenuItem).IsChecked = false;
            }
        }

        public override void InitMenuItems()
        {
            foreach (var node in WindowMenuItem.Items)
            {
                // Each name is stripped to a bare code before an ordinal case-insensitive compare,
                // and only the first match is checked.
                string iso = Framework.Language.Strip((node as WindowMenuItem).Name, Framework.Language.Type.Normal);

                if (iso.Equals(BrileRo.Current.Iso, StringComparison.OrdinalIgnoreCase) == true)
                {
                    (node as WindowMenuItem).IsChecked = true;
                    return;
                }
            }

            // default to English if lang file not for iso not found
            (WindowMenuItem.Items[0] as WindowMenuItem).IsChecked = true;
        }
    }
}
