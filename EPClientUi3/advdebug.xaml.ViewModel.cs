/*
 * Backs the AdvDebug control with an EpDebugModel and a SnacModel that mirrors the debug model's
 * SNAC part.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Products
{
    class AdvDebugViewModel:UserControlViewModel<AdvDebug>
    {
        EpDebugModel _EpDebugModel;
        public SnacModel SnacModel { get; set; }
        public EpDebugModel EpDebugModel
        {
            get
            {
                return _EpDebugModel;
            }
            set
            {
                _EpDebugModel = value;

                // Keeps SnacModel in step, so each newly assigned debug model rebuilds its value
                // list.
                SnacModel.EpSnacModel = _EpDebugModel.EpSnacModel;

                OnPropertyChanged("EpDebugModel");
                OnPropertyChanged("SnacModel");
            }
        }
        public AdvDebugViewModel()
        {
            // SnacModel must exist before EpDebugModel is assigned, because that setter writes
            // into it.
            SnacModel = new SnacModel();
            EpDebugModel = new EpDebugModel();
        }
    }
}
