/*
 * Runs the Help menu's actions by matching the clicked item's Name against a fixed name table: one
 * item shows help, one opens the feedback dialog and one opens the about dialog. Both dialogs are
 * modal and owned by the main window, and the click command is created on first access and then
 * reused.
 */
using System;
using System.Windows.Input;
using System.Windows;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    class HelpMenu : MenuHandler
    {
        /// <summary>
        /// The handler checks only indexes 1 to 3, so the item named by index 0 does nothing when
        /// clicked.
        /// </summary>
        static string[] m_names = { "Help", "ViewHelp", "Feedback", "About" };

        public HelpMenu()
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
                SymHelpHelp.Show();
            }
            else if (windowMenuItem2.Name.Equals(m_names[2]) == true)
            {
                ShowFeedback();
            }
            else if (windowMenuItem2.Name.Equals(m_names[3]) == true)
            {
                AboutViewModel about = new AboutViewModel();
                (about.Control as Window).Owner = Application.Current.MainWindow;
                about.ShowDialog();
            }
        }

        private void ShowFeedback()
        {
            Feedback feedback = new Feedback();
            feedback.Owner = Application.Current.MainWindow;
            feedback.ShowDialog();
        }
    }
}
