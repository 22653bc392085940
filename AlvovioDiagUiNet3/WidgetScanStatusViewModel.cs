/*
 * Keeps the scan status widget current. On Loaded it subscribes to the application's menu refresh
 * event and updates once; on Unloaded it unsubscribes. Each refresh reruns Update on both status
 * elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;

// Tables.
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    public class WidgetScanStatusViewModel : UserControlViewModel<WidgetScanStatus>
    {
        public WidgetScanStatusViewModel(WidgetScanStatus widgetScanStatus) : base(widgetScanStatus)
        {
            Loaded += WidgetScanStatusViewModel_Loaded;
            Unloaded += WidgetScanStatusViewModel_Unloaded;
        }
        
        /// <summary>
        /// Removes the handler by method so the unloaded widget no longer refreshes; AppUi.Current
        /// must be an AppUi3 for the cast to succeed.
        /// </summary>
        private void WidgetScanStatusViewModel_Unloaded(object sender, object eventArgs)
        {
            (AppUi.Current as AppUi3).MenuButtonRefresh -= Current_MenuButtonRefresh;
        }

        private void WidgetScanStatusViewModel_Loaded(object sender, object eventArgs)
        {
            (AppUi.Current as AppUi3).MenuButtonRefresh += Current_MenuButtonRefresh;
            Update();
        }

        private void Current_MenuButtonRefresh(object sender, EventArgs e)
        {
            Update();
        }

        // Called when user picks Home button.
        public void Update()
        {
            (Control as WidgetScanStatus).ScanStatus.Update(null);
            (Control as WidgetScanStatus).ScanStatusEx.Update(null);
        }

        /// <summary>
        /// Opens the reports behind the clicked status line by delegating to it.
        /// </summary>
        public void DisplayScanReport(ScanStatusError scanStatusError)
        {
            scanStatusError.DisplayScanReport();
        }

        public void SetTranslation()
        {
        }
    }
}
