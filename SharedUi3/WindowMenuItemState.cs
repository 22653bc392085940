/*
 * Holds a menu item together with saved IsEnabled and IsChecked values and, optionally, a click
 * handler, so the flags can be captured with SaveWindowMenuItemState and written back with
 * RestoreWindowMenuItemState.
 */
using System.Windows.Controls;
using System.Windows;
namespace Alvovio.Diag.Ui.Net3
{
    public class WindowMenuItemState
    {
        public WindowMenuItem WindowMenuItem { get; set; }
        public string Name { get { return WindowMenuItem.Name; } }
        public bool IsEnabled { get; set; }
        public bool IsChecked { get; set; }
        private RoutedEventHandler ClickEvent { get; set; }

        public WindowMenuItemState(WindowMenuItem windowMenuItem, RoutedEventHandler clickEvent, bool isEnabled, bool isChecked)
        {
            WindowMenuItem = windowMenuItem;
            ClickEvent = clickEvent;
            IsEnabled = isEnabled;
            IsChecked = isChecked;
        }
        /// <summary>
        /// Captures the item's current flags and no click handler.
        /// </summary>
        public WindowMenuItemState(WindowMenuItem windowMenuItem)
        {
            WindowMenuItem = windowMenuItem;
            IsEnabled = windowMenuItem.IsEnabled;
            IsChecked = windowMenuItem.IsChecked;
        }

        public void RestoreWindowMenuItemState()
        {
            WindowMenuItem.IsEnabled = IsEnabled;
            WindowMenuItem.IsChecked = IsChecked;
            // Only the four-argument constructor sets a handler; each restore subscribes it again,
            // so restoring twice attaches it twice.
            if (ClickEvent != null)
            {
                WindowMenuItem.Click += ClickEvent;
            }

        }
        public void SaveWindowMenuItemState()
        {
            IsEnabled = WindowMenuItem.IsEnabled;
            IsChecked = WindowMenuItem.IsChecked;
        }
    }

	}
