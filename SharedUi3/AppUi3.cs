/*
 * Base application UI that builds the main window content and keeps the Export menu in step with
 * whichever exportable view is hooked. CreateMainUi fills the product list, then either takes the
 * wizard path or initialises the menu, installs the shared window view model as the displayed
 * element and lets the subclass create its menu buttons. Views call HookExportMenu when they
 * become active and UnhookExportMenu when they leave. Both route through UpdateExportMenu, which
 * sets each Export item from the view's reported availability.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public abstract class AppUi3 : AppUi
    {
        public delegate void OnMenuButtonClick();
        public abstract void CreateMenuButtons();

        ViewModel _SymHelpViewModel = null;
        public ViewModel SymHelpViewModel
        {
            get { return _SymHelpViewModel; }
            // Assigning pushes the model's Control to the framework's DisplayElement, so a null
            // value would throw when Control is read.
            protected set 
            {
                _SymHelpViewModel = value;
                Framework.App.Current.DisplayElement = _SymHelpViewModel.Control;
            }
        }

        public MenuButtonsViewModel MenuButtons { get; internal set; }

        public event EventHandler MenuButtonRefresh;

        public ProductsViewModel ProductsViewUi { get; internal set; }

        public WindowMenuViewModel MenuApp { get; internal set; }

        public void CreateMainUi()
        {
            FillProductList();
            // The wizard path is taken if any one of three holds: wizard mode on the command line,
            // a rerun after reboot, or the wizard already being the displayed UI.
            if (Framework.App.Current.CmdLine.IsWizMode() || AppUi.Current.RebootState == RebootType.ReRun || AppUi.Current.Displayed == UiType.Wizard)
            {
                CreateWizardUi();
            }
            else
            {
                Framework.App.Current.InitMenu();
                SymHelpViewModel = new SharedWindowViewModel();
                CreateMenuButtons();
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses that support the wizard path override it.
        /// </summary>
        public virtual void CreateWizardUi()
        {
        }

        public void OnMenuButtonRefresh()
        {
            if (MenuButtonRefresh != null)
            {
                // Handlers receive null for both sender and arguments, so they must not rely on
                // either.
                MenuButtonRefresh(null, null);
            }
        }

        public virtual Visibility StatusBarVisibility
        {
            get { return Visibility.Hidden; }
        }

        public override bool HookExportMenu(IExportableView view)
        {
            if(view != null)
            {
                // Stored before updating, because UpdateExportMenu refuses any view that is not
                // the stored one.
                base.ExportableView = view;
                return UpdateExportMenu(view);
            }
            return false;
        }

        public override bool UnhookExportMenu(IExportableView view)
        {
            if (view != null && object.ReferenceEquals(view, base.ExportableView))
            {
                base.ExportableView = null;
                // Passing null after clearing the stored view still matches, since null equals
                // null, so every item is hidden and the NoExport placeholder appears.
                UpdateExportMenu(null);
                return true;
            }
            return false;
        }

        public override bool UpdateExportMenu(IExportableView view)
        {
            // Calls from a view that is no longer hooked are ignored and report false.
            if (!object.ReferenceEquals(view, base.ExportableView))
            {
                return false;
            }

            WindowMenuItem export_menu = MenuApp.GetWindowMenuItem("Export");
            if (export_menu == null)
            {
                return false;
            }

            // Every item is updated regardless of earlier results; any_shown ends true if at least
            // one item stays visible, so a view offering only SaveText still hides NoExport.
            bool any_shown = false;
            any_shown |= UpdateExportMenuItem(view, export_menu, "TableToFile", ExportableViewOptions.SaveTable);
            any_shown |= UpdateExportMenuItem(view, export_menu, "RowsToFile", ExportableViewOptions.SaveRows);
            any_shown |= UpdateExportMenuItem(view, export_menu, "ItemsToFile", ExportableViewOptions.SaveSelectedItems);
            any_shown |= UpdateExportMenuItem(view, export_menu, "ItemToApp", ExportableViewOptions.OpenItemInApp);
            any_shown |= UpdateExportMenuItem(view, export_menu, "TextToFile", ExportableViewOptions.SaveText);
            any_shown |= UpdateExportMenuItem(view, export_menu, "AllTextToFile", ExportableViewOptions.SaveSelectedText);
            WindowMenuItem none_item = export_menu.GetWindowMenuItem("NoExport");
            if (none_item != null)
            {
                none_item.IsEnabled = false;
                none_item.Visibility = any_shown ? Visibility.Collapsed : Visibility.Visible;
            }
            return true;
        }

        /// <summary>
        /// Maps one option's availability to one menu item: Hide collapses it, Enable shows it
        /// enabled, any other value shows it disabled, and a null view counts as Hide. A missing
        /// item, or an exception while looking it up or setting it, is swallowed and reported as
        /// not shown.
        /// </summary>
        private bool UpdateExportMenuItem(IExportableView view, WindowMenuItem export_menu, string item_id, ExportableViewOptions which)
        {
            ExportOptionAvailability availability = view == null ? 
                ExportOptionAvailability.Hide : view.GetExportOptionAvailability(which);
            try
            {
                WindowMenuItem item = export_menu.GetWindowMenuItem(item_id);
                if (item != null)
                {
            	    item.Visibility = (availability == ExportOptionAvailability.Hide) ? 
                        Visibility.Collapsed : Visibility.Visible;
                    item.IsEnabled = (availability == ExportOptionAvailability.Enable);
                    return (availability != ExportOptionAvailability.Hide);
                }
            }
            catch { }
            return false;
        }
    }
}
