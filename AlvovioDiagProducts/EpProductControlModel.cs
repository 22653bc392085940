/*
 * Maps a debug level chosen in a combo box to the string value Debug under the ProductControl key,
 * and maps it back. Selected holds the level. AfterRead turns PreviousData into Selected, and
 * BeforeWrite turns Selected into Display through ConvertDebugToStr, so both directions use the
 * same strings: All is "L X ALL", Info, Warning and Fatal are "1", "2" and "3", and Disabled or
 * Default is an empty string. Through IEpDebugModel, EnableDefaultDebug selects All and writes it,
 * and DisableDebugCmdLine clears PreviousData and then restores.
 */
namespace Alvovio.Diag.Products
{
    using System;
    using System.Collections.Generic;
    using Alvovio.Diag.Ui;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag.Framework.Win;

    /// <summary>
    /// Product control debug model for UI
    /// </summary>
    public class EpProductControlModel : RegValueComboBox, IEpDebugModel
    {
        // Constants
        const string _EnabledAll = "L X ALL";
        const string _FromRegKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\AV\ProductControl";
        public DebugType Selected { get; set; }

        #region IsDebugEnabled

        public bool IsDebugEnabled
        {
            get
            {
                // Disabled and Default both count as off, so only All, Info, Warning and Fatal
                // make this true.
                if (Selected != DebugType.Disabled && Selected != DebugType.Default)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        /// <summary>
        /// These are the choices offered in the UI; Default is not among them.
        /// </summary>
        public List<DebugType> DebugTypeList = new List<DebugType>
        {
            DebugType.Disabled,
            DebugType.All,
            DebugType.Info,
            DebugType.Warning,
            DebugType.Fatal
        };

        #region UiTitle

        /// <summary>
        /// The title is the same string that would be written, e.g. "2" for Warning and an empty
        /// string for Disabled.
        /// </summary>
        public string UiTitle
        {
            get
            {
                return ConvertDebugToStr();
            }
        }

        #endregion

        /// <summary>
        /// Debug enum types
        /// </summary>
        public enum DebugType
        {
            // Command line will use the same display order as enum value
            Disabled = 0,
            All = 1,
            Info = 2,
            Warning = 3,
            Fatal = 4,
            /// <summary>
            /// Default has no entry in DebugTypeList and converts to an empty string, the same as
            /// Disabled.
            /// </summary>
            Default = 5
        }

        #region constructor

        public EpProductControlModel()
            : base("Debug", _FromRegKey, EpDebugModel.ValueName.ProductControl__Debug, RegValueKind.SZ, SystemView.All)
        {
        }

        #endregion

        public override void BeforeWrite()
        {
            Display = ConvertDebugToStr();
        }

        /// <summary>
        /// The object is unboxed as DebugType, so a boxed enum member such as DebugType.All is
        /// expected here.
        /// </summary>
        public override void SetValue(object value)
        {
            Selected = (DebugType)value;
        }

        #region AfterRead

        public override void AfterRead()
        {
            // A missing value falls back to Disabled. So does any read string outside the four
            // known ones, including an empty string.
            if (IsPreviousDataPresent)
            {
                string value = PreviousData as string;
                if (value.Equals(_EnabledAll))
                {
                    Selected = DebugType.All;
                }
                else if (value.Equals("1"))
                {
                    Selected = DebugType.Info;
                }
                else if (value.Equals("2"))
                {
                    Selected = DebugType.Warning;
                }
                else if (value.Equals("3"))
                {
                    Selected = DebugType.Fatal;
                }
                else
                {
                    Selected = DebugType.Disabled;
                }
            }
            else
            {
                Selected = DebugType.Disabled;
            }
        }

        #endregion

        /// <summary>
        /// The copy carries over the chosen level and the previously read data.
        /// </summary>
        public EpProductControlModel Clone()
        {
            return new EpProductControlModel
            {
                Selected = Selected,
                PreviousData = PreviousData
            };
        }

        /// <summary>
        /// This is the inverse of AfterRead for the four enabled levels; every other level yields
        /// an empty string.
        /// </summary>
        private string ConvertDebugToStr()
        {
            switch (Selected)
            {
                case DebugType.Disabled:
                    return string.Empty;
                case DebugType.All:
                    return _EnabledAll;
                case DebugType.Info:
                    return "1";
                case DebugType.Warning:
                    return "2";
                case DebugType.Fatal:
                    return "3";
                default:
                    return string.Empty;
            }
        }

        #region IEpDebugModel Members

        /// <summary>
        /// Enables debug
        /// </summary>
        /// <param name="readValues">Whether to read or write values</param>
        public void EnableDefaultDebug(bool readValues)
        {
            // Sets the level to All through the base two-argument SetValue, passing readValues on
            // unchanged, and then writes. By ConvertDebugToStr, All corresponds to "L X ALL".
            SetValue(DebugType.All, readValues);
            Write();
        }

        /// <summary>
        /// For removing debug requested by a command line
        /// </summary>
        public void DisableDebugCmdLine()
        {
            // PreviousData is cleared before Restore, so no earlier value is held for it to put
            // back.
            PreviousData = null;
            Restore();
        }

        /// <summary>
        /// This explicit implementation sends calls made through IEpDebugModel to the base Restore.
        /// </summary>
        void IEpDebugModel.Restore()
        {
            base.Restore();
        }

        #endregion
    }
}
