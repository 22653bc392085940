/*
 * Backs the EpWpp control with the EpWPPModel from the control's Source. WppSelectedIndex is
 * stored in the model and drives two flags: IsMaxLogSize is true above 0 and IsWppReboot is true
 * above 1. Index 0 gives neither flag, 1 gives only IsMaxLogSize, and 2 or more gives both. The
 * three numeric limits pass through EpWPPModel and raise no change notices.
 */
using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Products
{
    class EpWppViewModel:UserControlViewModel<EpWpp>
    {
        EpWPPModel _EpWPPModel;
        public int WppSelectedIndex
        {
            get
            {
                return _EpWPPModel.WppSelectedIndex;
            }
            set
            {
                _EpWPPModel.WppSelectedIndex = value;
                OnPropertyChanged("WppSelectedIndex");
                // Both flags are computed from the index and have no setters, so the index setter
                // must announce them.
                OnPropertyChanged("IsMaxLogSize");
                OnPropertyChanged("IsWppReboot");
            }
        }

        /// <summary>
        /// Goes through EpWPPModel, not the _EpWPPModel field, and raises no change notice;
        /// MaxDurationMs and MaxFiles do the same.
        /// </summary>
        public int MaxLogSize
        {
            get
            {
                return EpWPPModel.MaxLogSize;
            }
            set
            {
                EpWPPModel.MaxLogSize = value;
            }
        }

        public int MaxDurationMs
        {
            get
            {
                return EpWPPModel.MaxDurationMs;
            }
            set
            {
                EpWPPModel.MaxDurationMs = value;
            }
        }

        public int MaxFiles
        {
            get
            {
                return EpWPPModel.MaxFiles;
            }
            set
            {
                EpWPPModel.MaxFiles = value;
            }
        }

        public bool IsWppReboot
        {
            get
            {
                return _EpWPPModel.WppSelectedIndex>1;
            }
        }

        public bool IsMaxLogSize
        {
            get
            {
                return _EpWPPModel.WppSelectedIndex > 0;
            }
        }

        internal EpWppViewModel(EpWpp epWpp)
            : base(epWpp)
        {
            _EpWPPModel = epWpp.Source.EpWPPModel;
            // Assigns the model's index to itself so the setter raises notices for the index and
            // both flags at start-up.
            WppSelectedIndex = _EpWPPModel.WppSelectedIndex;          
        }

    }
}
