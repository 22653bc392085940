#region Using Directives


using Alvovio;
using Alvovio.Diag;
using Alvovio.Diag.Analysis;
using Alvovio.Diag.Analysis.Tables;
using Alvovio.Diag.Tables;
using System.Windows.Forms;

#endregion
