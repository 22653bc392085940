/*
 * Backs the EpProductControl. It takes the EpProductControlModel from the control's Source and
 * copies its DebugTypeList for selection, and the Selected property reads and writes the model
 * directly. RegValueStr shows the model's UiTitle and is announced again whenever Selected
 * changes.
 */
using System;
using System.Collections.ObjectModel;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Products
{
    class EpProductControlViewModel:UserControlViewModel<EpProductControl>
    {
        EpProductControlModel _EpProductControlModel;
        public ObservableCollection<EpProductControlModel.DebugType> DebugTypeList
        {
            get;
            private set;
        }

        public EpProductControlModel.DebugType Selected
        {
            get
            {
                return _EpProductControlModel.Selected;
            }
            set
            {
                _EpProductControlModel.Selected = value;

                OnPropertyChanged("Selected");
                // Announced together with Selected so that bindings re-read UiTitle after each new
                // selection.
                OnPropertyChanged("RegValueStr");
            }
        }

        public String RegValueStr
        {
            get
            {
                return _EpProductControlModel.UiTitle;
            }
        }

        internal EpProductControlViewModel(EpProductControl epProductControl):base(epProductControl)
        {
            _EpProductControlModel = epProductControl.Source.EpProductControlModel;

            // A snapshot of the model's DebugTypeList; types added to it later do not appear.
            DebugTypeList = new ObservableCollection<EpProductControlModel.DebugType>(_EpProductControlModel.DebugTypeList);
            
            OnPropertyChanged("DebugTypeList");

            // Writes the model's own selection back through the setter only to raise the Selected
            // and RegValueStr notices for the initial state.
            Selected = _EpProductControlModel.Selected;
        }
    }
}
