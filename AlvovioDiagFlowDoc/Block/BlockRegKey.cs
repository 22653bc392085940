/*
 * Declares an internal block type that has no members except an empty parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Alvovio.Diag.Framework.Block
{
    class BlockRegKey
    {
        public BlockRegKey()
        { }
    }
}
