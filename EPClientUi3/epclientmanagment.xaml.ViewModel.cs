/*
 * Backs the EpClientManagment control. It takes the EpDebugModel from the control's Source once,
 * when it is constructed. It exposes the SMC model's debug flag, with IsAnyDebugEnabled following
 * it, and two RegValueUi lists for binding: the SMC UserUiList and the SyLink RegValueList.
 * WriteRegValue saves both models through their Write methods. A new Source gets a new view model
 * from the control rather than updating this one.
 */
using System;
using System.Collections.ObjectModel;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Products
{
    public class EpClientManagmentViewModel : UserControlViewModel<EpClientManagment>
    {
        /// <summary>
        /// Set only in the constructor from the control's Source and never replaced.
        /// </summary>
        EpDebugModel _EpDebugModel;
        public bool IsDebug
        {
            get
            {
                return this._EpDebugModel.EpSMCModel.IsDebug;
            }
            set
            {
                this._EpDebugModel.EpSMCModel.IsDebug = value;
                OnPropertyChanged("IsDebug");
                OnPropertyChanged("IsAnyDebugEnabled");
            }
        }
        public Boolean IsAnyDebugEnabled
        {
            get
            {
                // The SMC list is enabled only while debug is on; IsDebug's setter also
                // announces this property, so the enabled state follows the checkbox.
                return IsDebug;
            }
        }
        public ObservableCollection<RegValueUi> DisplaySMCList
        {
            get;
            private set;
        }
        public ObservableCollection<RegValueUi> DisplaySylinkList
        {
            get;
            private set;
        }
        public EpClientManagmentViewModel(EpClientManagment epClientManagment):base(epClientManagment)
        {
            _EpDebugModel = epClientManagment.Source;

            OnPropertyChanged("IsDebug");

            // Filled from UserUiList once here; entries added to UserUiList later do not appear in
            // this collection.
            DisplaySMCList = new ObservableCollection<RegValueUi>(_EpDebugModel.EpSMCModel.UserUiList);

            OnPropertyChanged("DisplaySMCList");

            // Filled once from the SyLink model's RegValueList, in the same way as the SMC list.
            DisplaySylinkList = new ObservableCollection<RegValueUi>(_EpDebugModel.EpSyLinkModel.RegValueList);

            OnPropertyChanged("DisplaySylinkList");                   
        }

        public void WriteRegValue()
        {
            // SMC is written before SyLink; if the first Write throws, the second is not reached.
            _EpDebugModel.EpSMCModel.Write();
            _EpDebugModel.EpSyLinkModel.Write();
        }
    }
}
