/*
 * Runs an action on a UI object's owning thread: if InvokeRequired is true, the call is marshalled
 * through a synchronous Invoke; otherwise it runs directly.
 */
using System;
using System.ComponentModel;

namespace Alvovio.Diag.Ui.Net2
{
    public static class UiExtension
    {
        public static void InvokeEx<T>(this T uiObject, Action<T> action) where T : ISynchronizeInvoke
        {
            if (uiObject.InvokeRequired)
            {
                uiObject.Invoke(action, new object[] { uiObject });
            }
            else
            {
                action(uiObject);
            }
        }
    }
}
