/*
 * Runs the File menu's actions by matching the clicked item's Name against a fixed name table: one
 * item saves a report, one opens a report file and one shuts the application down. The constructor
 * hands the table to the MenuHandler base, and the click command is created on first access and
 * then reused.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.IO;
using Alvovio.Diag;

namespace Alvovio.Diag.Ui.Net3
{
    internal class FileMenu : MenuHandler
    {
        /// <summary>
        /// The handler compares only against indexes 1, 2 and 4, so items named by indexes 0 and 3
        /// do nothing when clicked. Reordering this array changes which action each item runs.
        /// </summary>
        static string[] m_names = { "File", "SaveReport", "OpenReport", "Separator", "Close" };

        public FileMenu()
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
            WindowMenuItem windowMenuItem2 = windowMenuItem as WindowMenuItem;

            if (windowMenuItem2.Name.Equals(m_names[1]) == true)
            {
                // The export button (the save page's Save button) is added before its click is
                // fired, so the click always has a button to act on.
                SymHelpUi3.Current.AddButton(AppUi.Button.Export);
                SymHelpUi3.Current.MenuButtons.OnButtonClick(AppUi.Button.Save.ToString());
            }
            else if (windowMenuItem2.Name.Equals(m_names[2]) == true)
            {
                OpenReportFile openReportFile = new OpenReportFile();
                openReportFile.Open(false);
            }
            else if (windowMenuItem2.Name.Equals(m_names[4]) == true)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
