/*
 * Binds one registry value, given by key, value name, kind and view, to a Display text that UI
 * controls edit. Read loads the current data into Display and keeps it in PreviousData. Write
 * sends Display back as a DWORD or a string. Restore writes PreviousData back, or deletes the
 * value when nothing was read. Subclasses hook in through AfterRead, BeforeWrite and SetValue, and
 * the static helpers apply these steps to a whole list or to one entry found by its enum name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Represents the state of a registry value for UI purposes.
    /// </summary>
    public class RegValueUi
    {
        /// <summary>
        /// Raw data from the last successful Read. It stays null when no read has succeeded, and
        /// Restore treats null as "the value was absent" and deletes it.
        /// </summary>
        public Object PreviousData { get; set; }
        public RegValueDefaults DefaultValue { get; set; }

        public bool IsPreviousDataPresent 
        {
            get { 
                return (PreviousData != null) ? true : false;
            }
        }
        public bool WasModified { get; set; }

        public virtual string DisplayType { get { return string.Empty; } }

        public string Title { get; set; }
        public string KeyName { get; set; }
        public string ValueName { get; set; }
        public RegValueKind ValueKind { get; set; }
        public SystemView SystemView { get; set; }

        private string _Display = string.Empty;
        /// <summary>
        /// Every assignment marks the value modified, even when the text is unchanged. Read sets
        /// the backing field directly, so loading from the registry never sets WasModified.
        /// </summary>
        public string Display
        {
            get {
                return _Display;
            }
            set {
                _Display = value;
                WasModified = true;
            }
        }

        public RegValueUi()
        {
        }

        /// <summary>
        /// The Enum constructors pass the member's name here. That name may carry a prefix ending
        /// in "__", which ConvertValueName strips before the registry is accessed.
        /// </summary>
        public RegValueUi(string title, string keyName, string valueName, RegValueKind valueKind, SystemView systemView)
        {
            Title = title;
            KeyName = keyName;
            ValueName = valueName.ToString();
            ValueKind = valueKind;
            SystemView = systemView;
        }

        public RegValueUi(string title, string keyName, Enum valueName, RegValueKind valueKind, SystemView systemView)
            : this(title, keyName, valueName.ToString(), valueKind, systemView)
        {
        }

        public RegValueUi(string title, string keyName, Enum valueName, RegValueKind valueKind, SystemView systemView, RegValueDefaults defaultValue)
            : this(title, keyName, valueName.ToString(), valueKind, systemView)
        {
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// On success, both the Display text and the raw data are refreshed. On a failed lookup,
        /// both keep what they held before, so data from an earlier read survives. AfterRead runs
        /// in either case.
        /// </summary>
        [TESTED]
        public void Read()
        {
            Framework.Win.RegValue regValue;
            if (Framework.Win.RegKey.TryGetValue(KeyName, ConvertValueName(ValueName), SystemView, out regValue)) {
                _Display = regValue.ToString();
                PreviousData = regValue.GetValue();
            }
            AfterRead();
        }

        public virtual void AfterRead()
        {
        }

        public virtual void BeforeWrite()
        {
        }

        public virtual void SetValue(Object value)
        {
            Display = value.ToString();
        }

        /// <summary>
        /// With readPreviousData true, Read first captures the current registry data so a later
        /// Restore can return to it. The base SetValue then throws on a null value, because it
        /// calls ToString.
        /// </summary>
        public void SetValue(Object value, bool readPreviousData)
        {
            if (readPreviousData) {
                Read();
            }
            SetValue(value);
        }

        /// <summary>
        /// Set display and write the display to the registry.
        /// </summary>
        /// <param name="value">The value to write out to the registry.</param>
        [TESTED]
        public void Write(string value)
        {
            Display = value;
            Write();
        }

        /// <summary>
        /// Non-null PreviousData is written back through WriteRegValue directly, which skips
        /// BeforeWrite. Null PreviousData causes a delete, and any exception from the delete is
        /// ignored.
        /// </summary>
        [TESTED]
        public void Restore()
        {
            if (PreviousData == null) {
                try {
                    WritableRegKey.DeleteValue(KeyName, ConvertValueName(ValueName), SystemView);
                }
                catch (Exception) {
                }
            }
            else {
                Display = PreviousData.ToString();
                WriteRegValue();
            }
        }

        public void Write()
        {
            BeforeWrite();
            WriteRegValue();
        }

        private void WriteRegValue()
        {
            // Only the DWord and String kinds are written. For any other kind, Write and Restore
            // do nothing.
            switch (ValueKind) {
                case RegValueKind.DWord:
                    WriteDword();
                    break;

                case RegValueKind.String:
                    WriteString();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// An empty or null Display is skipped. "42" is written as DWORD 42. "-1" or "abc" makes
        /// Convert.ToUInt32 throw OverflowException or FormatException; the handler here catches
        /// only Win32Exception, so those reach the caller.
        /// </summary>
        private void WriteDword()
        {
            try {
                if (!string.IsNullOrEmpty(Display)) {
                    WritableRegKey.SetValue(KeyName, new RegDword(ConvertValueName(ValueName), System.Convert.ToUInt32(Display)), SystemView);
                }
            }
            catch (Win32Exception exception) {
                ShowError(exception);
            }
        }

        /// <summary>
        /// Unlike WriteDword, an empty Display is still written as an empty string; only null is
        /// skipped.
        /// </summary>
        private void WriteString()
        {
            try {
                if (Display != null) {
                    WritableRegKey.SetValue(KeyName, new RegString(ConvertValueName(ValueName), Display), SystemView);
                }
            }
            catch (Win32Exception exception) {
                ShowError(exception);
            }
        }

        private void ShowError(Win32Exception exception)
        {
        }

        /// <summary>
        /// A copy of this value, so edits on the copy leave this one as it was.
        /// </summary>
        public RegValueUi Clone()
        {
            // MemberwiseClone makes a shallow copy. Strings and flags become independent, but
            // PreviousData and DefaultValue still refer to the same objects as the original.
            return (RegValueUi)MemberwiseClone();
        }

        /// <summary>
        /// Compares the full stored ValueName, prefix included, with the enum member's name.
        /// Returns the first match or null; the Read and Write helpers below do nothing on null.
        /// </summary>
        public static RegValueUi Find(List<RegValueUi> list, Enum regValueName)
        {
            return list.Find(p => p.ValueName.Equals(regValueName.ToString()));
        }

        public static void Write(List<RegValueUi> list)
        {
            foreach (var regValue in list) {
                regValue.Write();
            }
        }

        public static void Write(List<RegValueUi> list, Enum regValueName, string writeValue)
        {
            RegValueUi regValue = Find(list, regValueName);
            if (regValue != null) {
                regValue.Display = writeValue;
                regValue.Write();
            }
        }

        public static void Write(List<RegValueUi> list, Enum regValueName)
        {
            RegValueUi regValue = Find(list, regValueName);
            if (regValue != null) {
                regValue.Write();
            }
        }

        public static void Read(List<RegValueUi> list, Enum regValueName)
        {
            RegValueUi regValue = Find(list, regValueName);
            if (regValue != null) {
                regValue.Read();
            }
        }

        public static void Read(List<RegValueUi> list)
        {
            foreach (var regValue in list) {
                regValue.Read();
            }
        }

        public static void Restore(List<RegValueUi> list)
        {
            foreach (var regValue in list) {
                regValue.Restore();
            }
        }

        /// <summary>
        /// Keeps the text after the last "__". For example, "Key__Value" gives "Value", "A__B__C"
        /// gives "C", and a name without "__" comes back unchanged.
        /// </summary>
        private string ConvertValueName(string valueName)
        {
            var names = valueName.Split(new string[] { "__" }, StringSplitOptions.None);
            return names[names.Length - 1];
        }
    }
}
