/*
 * Exposes one SMRHomePageButton to a column view, with IsScanRootKit read and written straight
 * through to the button's GlobalSmr.
 */
using System;

namespace Alvovio.Diag.Ui.Net3
{
    public class SMRUiMainColViewModel : ViewModel
    {
        private SMRHomePageButton _Model;
        public SMRHomePageButton Model
        {
            get { return _Model; }
            set { _Model = value; }
        }

        public bool IsScanRootKit
        {
            get { return Model.GlobalSmr.IsScanRootKit; }
            set { Model.GlobalSmr.IsScanRootKit = value; }
        }

        public void OnChanged(SMRHomePageButton model)
        {
            Model = model;
            base.OnPropertyChanged("Model");
            // Only buttons with a check box are subscribed; their CheckBoxUpdated event re-raises
            // IsScanRootKit so that bindings re-read the shared value.
            if (Model.HasCheckBox == true)
            {
                Model.CheckBoxUpdated += new EventHandler(Model_CheckBoxUpdated);
            }
        }

        void Model_CheckBoxUpdated(object sender, EventArgs e)
        {
            base.OnPropertyChanged("IsScanRootKit");
        }

        internal void Clicked()
        {
            Model.Clicked();
        }
    }
}
