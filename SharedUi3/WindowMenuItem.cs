/*
 * A WPF MenuItem that can hand out and take back snapshots of its own or its direct children's
 * enabled and checked flags, and look up a direct child by name.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System;

namespace Alvovio.Diag.Ui.Net3
{
    public class WindowMenuItem : MenuItem
    {
        /// <summary>
        /// Each get makes a new snapshot; set restores the snapshot onto the item it recorded,
        /// which need not be this one.
        /// </summary>
        public WindowMenuItemState WindowMenuItemState
        {
            get { return new WindowMenuItemState(this); }
            set { value.RestoreWindowMenuItemState(); }
        }

        public WindowMenuItem()
        {
        }

        /// <summary>
        /// Searches direct children only and returns null when no child matches; separators are
        /// skipped.
        /// </summary>
        public WindowMenuItem GetWindowMenuItem(string subMenuName)
        {
            foreach (WindowMenuItem item in this.Items.OfType<WindowMenuItem>())
            {
                // String.Equals here is ordinal and case-sensitive.
                if (item.Name.Equals(subMenuName))
                {
                    return item;
                }
            }
            return null;            
        }

        public List<WindowMenuItemState> WindowMenuItemStateList
        {
            get
            {
                List<WindowMenuItemState> windowMenuItemStateList = new List<WindowMenuItemState>();
                foreach (WindowMenuItem subMenuItem in Items.OfType<WindowMenuItem>())
                {
                    windowMenuItemStateList.Add(new WindowMenuItemState(subMenuItem));
                }
                return windowMenuItemStateList;
            }
            // Each state is restored onto its own recorded item, not matched to these children by
            // name or position.
            set 
            {
                foreach (WindowMenuItemState subMenuItemState in value)
                {
                    subMenuItemState.RestoreWindowMenuItemState();
                }
            }
        }

    }
}
