/*
 * Handles the option check boxes and the Select All box. Ticking one item asks that item whether
 * the user accepts it, and Select All pushes one state onto every item through the view model
 * taken from DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Ui.Net3;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.Windows.Markup;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// GatherLogsDlgUi3.xaml 的交互逻辑
    /// </summary>
    public partial class GatherLogsDlgUi3 : UserControl
    {

        /// <summary>
        /// Is null until DataContext holds a GatherLogsDlgViewModel.
        /// </summary>
        private GatherLogsDlgViewModel ViewModel { get { return DataContext as GatherLogsDlgViewModel; } }

        public GatherLogsDlgUi3()
        {
            InitializeComponent();
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // BEDiag is never questioned, and no item prompts while Select All is ticked, so a
            // bulk tick shows only the Select All warning. A refused item is unticked, which
            // raises Unchecked rather than Checked, so this handler does not run again for it.
            if (((sender as CheckBox).Tag as BeOption).Type != BeOption.OptionType.BEDiag)
            {
                if (!CheckAll.IsChecked.Value)
                {
                    (sender as CheckBox).IsChecked = ((sender as CheckBox).Tag as BeOption).DoesUserAccept();
                }
            }
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Select All keeps the state the user just gave it; unticking it unticks every item.
            if (CheckAll.IsChecked.Value)
            {
                // If the user answers No, Select All stays ticked and the items keep their earlier
                // states.
                if (System.Windows.Forms.MessageBox.Show("Selecting all options will significantly increase capture time and report file size.\nDo you want to proceed?", "Data collection warning.", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    ViewModel.CheckAll((sender as CheckBox).IsChecked);
            }
            else
            {
                ViewModel.CheckAll(false);
            }
        }

    }
}
