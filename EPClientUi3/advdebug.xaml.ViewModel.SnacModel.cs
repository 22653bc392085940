/*
 * Wraps an EpSnacModel for binding: setting the model builds ValueList from its DisplayList, and
 * ValueListIndex reads and writes the model's DisplayListIndex directly.
 */
using System.Collections.ObjectModel;

namespace Alvovio.Diag.Products
{
    class SnacModel
    {
        EpSnacModel _EpSnacModel;
        internal EpSnacModel EpSnacModel
        {
            get
            {
                return _EpSnacModel;
            }
            set
            {
                _EpSnacModel = value;

                // Fills a new collection from DisplayList each time, so later changes to
                // DisplayList show only after EpSnacModel is set again; no change notice is raised
                // here.
                ValueList = new ObservableCollection<string>(_EpSnacModel.DisplayList);                
            }
        }
        public ObservableCollection<string> ValueList
        {
            get;
            private set;
        }

        /// <summary>
        /// Requires EpSnacModel to be set first, because both accessors go straight to it.
        /// </summary>
        public int ValueListIndex
        {
            get
            {
                return this.EpSnacModel.DisplayListIndex;
            }
            set
            {
                this.EpSnacModel.DisplayListIndex = value;
            }
        }

        public SnacModel( )
        {
        }
    }
}
