#region Using Directives


using System.Windows.Forms;
using Alvovio.Diag.Analysis.Tables;
using Alvovio.Diag.Tables;
using Alvovio.Diag.UiInterface;
using Alvovio;
using Alvovio.Diag.Analysis;

#endregion
