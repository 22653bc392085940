/*
 * A RegValueUi whose DisplayType reports "ComboBox", so the UI can tell which control to show for
 * it. Both constructors pass everything to the base, and the second one also stores on and off
 * defaults. Reading, writing and restoring work as in RegValueUi.
 */
using System;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Represents the state of a registry ComboBox value for UI purposes.
    /// </summary>
    public class RegValueComboBox : RegValueUi
    {
        public override string DisplayType { get { return "ComboBox"; } }

        public RegValueComboBox(string title, string keyName, Enum valueName, RegValueKind valueKind, SystemView systemView)
            : base(title, keyName, valueName, valueKind, systemView)
        {
        }

        public RegValueComboBox(string title, string keyName, Enum valueName, RegValueKind valueKind, SystemView systemView, RegValueDefaults defaultValue)
            : base(title, keyName, valueName, valueKind, systemView, defaultValue)
        {
        }
    }
}
