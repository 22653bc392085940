/*
 * Code-behind that only loads the Save control's markup; its behaviour lives in SaveViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Framework.WinApi;


namespace Alvovio.Diag.Ui.Net3
{
    public partial class Save : System.Windows.Controls.UserControl
    {
        public Save()
        {
            InitializeComponent();
        }
    }
}
