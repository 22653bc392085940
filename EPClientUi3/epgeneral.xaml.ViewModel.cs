/*
 * Builds the list shown by the EpGeneral control. From the EpDebugModel on the control's Source,
 * it calls AddAdvancedUi on the general model and then keeps only the values that have a title.
 */
using System.Collections.ObjectModel;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Products
{
    public class EpGeneralViewModel : UserControlViewModel<EpGeneral>
    {
        EpDebugModel _EpDebugModel;
        public ObservableCollection<RegValueUi> DisplayRegValueList
        {
            get;
            private set;
        }
        public EpGeneralViewModel(EpGeneral epGeneral):base(epGeneral)
        {
            _EpDebugModel = epGeneral.Source;            

            // Called before RegValuesList is enumerated; every new view model calls it again on
            // the same general model.
            _EpDebugModel.EpGeneralModel.AddAdvancedUi();

            DisplayRegValueList = new ObservableCollection<RegValueUi>();

            foreach (RegValueUi regValue in _EpDebugModel.EpGeneralModel.RegValuesList)
            {
                // Values with a null or empty Title are skipped, so a list of three with one
                // untitled entry shows two.
                if(!string.IsNullOrEmpty(regValue.Title))
                {
                    DisplayRegValueList.Add(regValue);
                }
            }            

            OnPropertyChanged("DisplayRegValueList");
        }
    }
}
