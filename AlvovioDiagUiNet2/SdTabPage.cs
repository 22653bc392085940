/*
 * A tab page that holds any data context object and returns it unchanged through IDataContext, so
 * a view model can be attached to the page.
 */
#region Using Directives


using System.Windows.Forms;
using Alvovio.Diag.Tables;

#endregion
namespace Alvovio.Diag.Ui.Net2
{
    class SdTabPage : TabPage, IDataContext
    {
        #region IDataContext Members
        object _DataContext;
        public object DataContext
        {
            get
            {
                return _DataContext;
            }
            set
            {
                _DataContext = value;
            }
        }
        #endregion
    }
}
