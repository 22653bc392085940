/*
 * Base window that fills in localized text from the translation database every time it is
 * activated. Activation starts a recursive walk of the visual tree at the window itself, and every
 * element that gets translated is looked up by its own Name and the current language code.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class Dialog : Window
    {
        public Dialog()
        {
            // Needed to setup the localized text in the dialog box
            Activated += Window_Activated;
        }

        /// <summary>
        /// Opens a DbLang for each visited element and keeps it open while recursing into every
        /// visual child, so one call translates the whole tree below the element.
        /// </summary>
        private void SetControlText(DependencyObject visControl)
        {
            using (DbLang lang = App.Current.OpenDbLang())
            {
                // A Window is also a ContentControl, so it is tested first: only its Title is
                // replaced, never its Content.
                if (visControl is Window)
                    (visControl as Window).Title = lang.Text((visControl as Window).Name, App.Current.Iso);
                else
                {
                    try
                    {
                        ContentControl contentControl = visControl as ContentControl;
                        // Only content controls whose Name ends in _LT are translated; other
                        // elements keep their text, but their children are still visited.
                        if (contentControl != null && contentControl.Name.EndsWith("_LT"))
                        {
                            contentControl.Content = lang.Text(contentControl.Name, App.Current.Iso);
                        }
                    }
                    catch (Exception)
                    {
                    }    
                }

                int visChildren = VisualTreeHelper.GetChildrenCount(visControl);
                for (int i = 0; i < visChildren; i++)
                {
                    DependencyObject visChild = VisualTreeHelper.GetChild(visControl, i);
                    SetControlText(visChild);
                }
            }
        }

        void Window_Activated(object sender, EventArgs e)
        {
            // Set title of window to value in translation database
            SetControlText(this);
        }
    }
}
