/*
 * Code-behind for a report tab's content. Expander, grid and copy-menu events go to the
 * TabReportContentViewModel held in DataContext. KB article clicks are handled here: a single
 * article opens directly, and several show a context menu. On load, a TabReportModel DataContext
 * is replaced by a view model built from this control and its Tag. Tree view left clicks reach the
 * KB handling only on underlined text, and wheel events are raised again on the parent so the
 * outer view scrolls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Framework.Grid;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for TabReportContent.xaml
    /// </summary>
    public partial class TabReportContent : UserControl
    {
        public TabReportContent()
        {
            InitializeComponent();
        }

        #region KB Code
        /// <summary>
        /// A DataContext that is not a ReportModel, or one with two or more articles, opens the
        /// TextBlock's own context menu placed on it; exactly one article opens its URL, and none
        /// does nothing.
        /// </summary>
        private void KB_TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock txtBlock = sender as TextBlock;

            ReportModel reportModel = txtBlock.DataContext as ReportModel;
            if (reportModel == null || reportModel.KbListCount >= 2)
            {
                //
                // More the one KB so create a ContextMenu to display the KB list
                //
                txtBlock.ContextMenu.PlacementTarget = txtBlock;
                txtBlock.ContextMenu.IsOpen = true;
            }
            else if (reportModel.KbListCount == 1)
            {
                //
                // Only one KB, so launch it
                //
                LaunchUrl(reportModel.KbList[0].Url);
            }
        }

        private void KB_ContextMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            Object originalSource = e.OriginalSource;

            try
            {
                if (contextMenu.IsOpen)
                {
                    Object o = e.OriginalSource;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each menu entry is a TextBlock whose Tag holds the article URL.
        /// </summary>
        private void KB_ContextMenu_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock txtBlock = e.OriginalSource as TextBlock;
            if (txtBlock != null)
            {
                LaunchUrl(txtBlock.Tag as string);
            }
        }

        /// <summary>
        /// Any launch failure is ignored, so a bad URL shows nothing to the user.
        /// </summary>
        private void LaunchUrl(string url)
        {
            try
            {
                Alvovio.Diag.Framework.WinApi.Process.LaunchNonElevated(url, null);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Expand/Collapse Code
        private void Rpt_Expanded(object sender, RoutedEventArgs e)
        {
            TabReportContentViewModel viewModel = this.DataContext as TabReportContentViewModel;
            // The whole Expander is passed here, while Details_Expanded passes only the
            // ReportModel in the Expander's Tag.
            viewModel.Rpt_Expanded(sender as Expander);
        }

        private void Details_Expanded(object sender, RoutedEventArgs e)
        {
            TabReportContentViewModel viewModel = this.DataContext as TabReportContentViewModel;
            viewModel.Details_Expanded((sender as Expander).Tag as ReportModel);
        }
        #endregion

        #region Grid Code

        /// <summary>
        /// The grid is built when its XAML placeholder loads, with the status color style from the
        /// resources.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as TabReportContentViewModel).CreateGrid(sender as Grid, (Style)this.FindResource("TabReportStatusColor"));
        }

        #endregion

        #region Copy To Clipboard Code
        private void CopyReport_Click(object sender, RoutedEventArgs e)
        {
            ReportModel reportModel = (sender as MenuItem).Tag as ReportModel;
            (this.DataContext as TabReportContentViewModel).CopyReport(reportModel);
        }

        /// <summary>
        /// The Tag holds either a report or a product, depending on where the menu sits, and
        /// selects the matching overload.
        /// </summary>
        private void CopyProductReportAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as MenuItem).Tag is ReportModel)
            {
                ReportModel reportModel = (sender as MenuItem).Tag as ReportModel;
                (this.DataContext as TabReportContentViewModel).CopyProductReportAll(reportModel);
            }
            else
            {
                ProductModel productModel = (sender as MenuItem).Tag as ProductModel;
                (this.DataContext as TabReportContentViewModel).CopyProductReportAll(productModel);
            }
        }

        private void CopyReportAll_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as TabReportContentViewModel).CopyReportAll();
        }

        #endregion

        #region UserControl Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is built from the Tag as TabReportModel, not from the DataContext
            // that was checked.
            if (this.DataContext != null && this.DataContext.GetType().Equals(typeof(TabReportModel)))
            {
                if (this.DataContext != null)
                {
                    this.DataContext = new TabReportContentViewModel(this, this.Tag as TabReportModel);
                }
            }
        }

        /// <summary>
        /// Tells the view model about every visibility change, with the new value.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TabReportContentViewModel model = this.DataContext as TabReportContentViewModel;
            if (model != null)
            {
                model.IsVisible((bool)e.NewValue);
            }
        }

        #endregion

        #region TreeView Events

        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Every preview left click is marked handled, so the TreeView's own click handling
            // never runs.
            e.Handled = true;
            if (e.Source is TreeView)
            {
                if (e.OriginalSource is TextBlock)
                {
                    TextBlock txtBlock = e.OriginalSource as TextBlock;
                    TextDecorationCollection decorations = txtBlock.TextDecorations;
                    foreach (TextDecoration decoration in decorations)
                    {
                        if (decoration.Location == TextDecorationLocation.Underline)  // Underline == KB
                        {
                            KB_TextBlock_PreviewMouseLeftButtonDown(e.OriginalSource, e);
                        }
                    }
                }
            }
        }

        private void TreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //
            // Forward on mouse whell event to scroll parent control and
            // not the inner-child TreeView
            //
            e.Handled = true;
            // The new arguments copy device, time and delta and use the bubbling wheel event, and
            // raising them on the parent lets the outer container scroll.
            MouseWheelEventArgs mouseWheelEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            mouseWheelEventArgs.RoutedEvent = MouseWheelEvent;
            mouseWheelEventArgs.Source = sender;
            (((sender as Control).Parent) as UIElement).RaiseEvent(mouseWheelEventArgs);
        }


        #endregion

    }
}
