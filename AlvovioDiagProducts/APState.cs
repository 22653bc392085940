/*
 * Declares a single state value, Started, backed by the integer 2.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
  public enum APState : int
  {
    Started = 2
  }

}
