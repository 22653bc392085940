#region Using Directives


using Alvovio;
using Alvovio.Diag;
using Alvovio.Diag.Tables;
using System.Windows.Forms;

#endregion
