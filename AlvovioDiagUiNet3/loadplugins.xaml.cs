/*
 * Code-behind for the plug-in loading view. It only builds the XAML content, and
 * LoadPluginsViewModel supplies its progress and status values.
 */
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for LoadPlugins.xaml
    /// </summary>
    public partial class LoadPlugins : UserControl
    {
        public LoadPlugins()
        {
            InitializeComponent();
        }
    }
}
