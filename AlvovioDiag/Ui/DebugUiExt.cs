/*
 * Abstract base for a product's debug controls. Subclasses report whether any debug setting is on,
 * including ones that need a reboot, and enable or disable those settings. DebugState starts as
 * Disabled, and UiViewModelType names the view model that ScanUiExt.CreateUiViewModel creates.
 */
using System;

namespace Alvovio.Diag.Ui
{
    public abstract class DebugUiExt
    {
        public SimpleDebug.StateType DebugState { get; set; }
        public Type UiViewModelType { get; set; }
        public ViewModel UiViewModel { get; protected set; }

        public abstract bool IsAnyDebugEnabled { get; }
        public abstract bool IsAnyDebugEnabledWithReboot { get; }

        public DebugUiExt()
        {
            DebugState = SimpleDebug.StateType.Disabled;
        }

        public abstract void DisableDebug();
        public abstract void DisableDebugOnly();
        public abstract void EnableDebug();

        public abstract bool DisplayAdvanced();
    }
}
