/*
 * View model that exposes a Progress object's state to the ProgressUi control. It takes Source
 * from the control once at construction and subscribes to its ProgressUpdated event. Each update
 * raises change notifications, and the getters then read live values from the source. With no
 * source, the getters fall back to empty text, zero or false.
 */
using Alvovio.Diag.Framework;
using System;

namespace Alvovio.Diag.Ui.Net3
{
    internal class ProgressUiViewModel : UserControlViewModel<ProgressUi>
    {
        #region UI

        public Progress _Source;

        public string Operation
        {
            get
            {
                if (_Source != null)
                {
                    return _Source.Operation;
                }

                return String.Empty;
            }
        }
        
        public string Message
        {
            get
            {
                if (_Source != null)
                {
                    return _Source.Message;
                }

                return String.Empty;
            }
        }

        public double ProgressBarValue
        {
            get
            {
                if (_Source != null)
                {
                    // The bar runs from 0 to 1, so a PositionFP of 0.25 fills a quarter of it.
                    return _Source.PositionFP;
                }

                return 0;
            }
        }

        public double ProgressBarMax
        {
            get
            {
                return 1.0;
            }
        }

        public double ProgressBarMin
        {
            get
            {
                return 0.0;
            }
        }
        
        public string ProgressText
        {
            get
            {
                if (_Source != null)
                {
                    return _Source.ProgressText;
                }

                return String.Empty;
            }
        }

        public bool IsDisplayed
        {
            get
            {
                if (_Source != null)
                {
                    return _Source.IsDisplayed;
                }

                return false;
            }
        }
        #endregion UI

        internal ProgressUiViewModel(ProgressUi progressUi)
            : base(progressUi)
        {
            this._Source = progressUi.Source;
            // The control's Source must already be set, since subscribing dereferences it.
            this._Source.ProgressUpdated += new Progress.ProgressUpdatedEventHandler(_Source_ProgressUpdated);
        }

        void _Source_ProgressUpdated(Progress sender)
        {
            OnPropertyChanged("IsDisplayed");
            OnPropertyChanged("Operation");
            OnPropertyChanged("Message");
            OnPropertyChanged("ProgressBarValue");
            // ProgressBarMin is left out; it and ProgressBarMax are constants.
            OnPropertyChanged("ProgressBarMax");
            OnPropertyChanged("ProgressText");
        }
    }
}
