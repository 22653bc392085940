#region Using Directives


using System.Windows.Forms;
using Alvovio.Diag.Tables;
using Alvovio;

#endregion
