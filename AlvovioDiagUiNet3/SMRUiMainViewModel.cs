/*
 * Abstract base for SMR tab view models that leaves the titles and Exit to subclasses. It holds
 * the home-page ButtonList, which raises no change notification of its own.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// View Model for the SMR Tab
    /// </summary>
    public abstract class SMRUiMainViewModel : UserControlViewModel<SMRUiMain>, ISMRUi
    {
        public abstract string Title { get; }
        public abstract string Title1 { get; }
        public abstract void Exit();
        /// <summary>
        /// Always Undefined for this view model.
        /// </summary>
        public SMRHomePageButton.Page Page { get { return SMRHomePageButton.Page.Undefined; } }
        public ObservableCollection<SMRHomePageButton> ButtonList { get; set; }

        public SMRUiMainViewModel()
        {
        }
        public int Title1Count
        {
            get
            {
                // For example, a Title1 of "Scan" gives 4, and a null or empty Title1 gives 0.
                if (!String.IsNullOrEmpty(Title1))
                {
                    return Title1.Length;
                }

                return 0;
            }
        }

    }
}
