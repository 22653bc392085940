using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Asks the products view to show only the given products, in the given selection mode.
    /// </summary>
    public class FilterProductEventArgs : EventArgs
    {
        /// <summary>
        /// Home: the products of the home page; Supported: the products a page supports; Both:
        /// installed and not installed products, of which only one kind may be checked at a time.
        /// </summary>
        public enum ModeType
        {
            Home,
            Supported,
            Both,
        }

        public List<Product> FilterList { get; private set; }

        public ModeType Mode { get; private set; }

        /// <summary>
        /// A null list filters to no products.
        /// </summary>
        public FilterProductEventArgs(List<Product> filterList, ModeType mode)
        {
            FilterList = filterList ?? new List<Product>();
            Mode = mode;
        }
    }
}
