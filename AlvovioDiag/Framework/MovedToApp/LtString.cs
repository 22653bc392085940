namespace Alvovio.Diag.Framework.MovedToApp {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    /// <summary>
    /// Language translation string
    /// </summary>
    public class LtString {
        /// <summary>Initializes a new instance of the <see cref="LtString"/> class.</summary>
        public LtString() {
            Text = String.Empty;
            Id = String.Empty;
        }

        /// <summary>Initializes a new instance of the <see cref="LtString"/> class.</summary>
        /// <param name="id">Identifier.</param>
        public LtString(string id) {
            Id = id;
            // The Id setter already copies the id into Text, so this assignment only repeats it.
            Text = id;
        }

        /// <summary>Initializes a new instance of the <see cref="LtString"/> class.</summary>
        /// <param name="id">Identifier.</param>
        /// <param name="isoLang">Language name such as eng_US.</param>
        /// <param name="dbLang">Language database, typically <see cref="DbLang.Current"/>.</param>
        public LtString(string id, string isoLang, DbLang dbLang) {
            Id = id;
            // Id is set first because its setter fills Text with the untranslated id. That id
            // remains the Text when isoLang or dbLang is null.
            SetTranslation(isoLang, dbLang);
        }

        /// <summary>Initializes a new instance of the <see cref="LtString"/> class.</summary>
        /// <param name="original">The original.</param>
        public LtString(LtString original) {
            Id = original.Id;
            // Text is copied after Id because setting Id overwrites Text.
            Text = original.Text;
        }

        /// <summary>Gets or sets the text to be translated from.</summary>
        /// <value>The identifier.</value>
        public string Id {
            get => _Id;
            set {
                // Assigning Id always resets Text to the new id, so any earlier translation is
                // discarded until SetTranslation runs again.
                _Id = value;
                Text = value;
            }
        }
        private string _Id;

        /// <summary>Gets the translated text.</summary>
        /// <value>The text.</value>
        [XmlIgnore]
        public string Text {
            get;
            private set;
        }

        /// <summary>Tests if <see cref="LtString"/> is Null or Empty.</summary>
        /// <param name="str">String to test.</param>
        /// <returns>True if is null or empty, otherwise, false.</returns>
        public static bool IsNullOrEmpty(LtString str) {
            // The test looks at Text, not Id.
            return str == null || string.IsNullOrEmpty(str.Text);
        }

        /// <summary>Sets the translation.</summary>
        /// <param name="isoLang">Language name such as eng_US.</param>
        /// <param name="dbLang">Language database, typically <see cref="DbLang.Current"/>.</param>
        /// <returns>Returns translated text.</returns>
        public string SetTranslation(string isoLang, DbLang dbLang) {
            if (isoLang != null && dbLang != null) {
                Text = dbLang.Text(Id, isoLang);
            }
            return Text;
        }

        /// <summary>Clones this object.</summary>
        /// <returns>Copy of this objcet.</returns>
        public LtString Clone() {
            return new LtString(this);
        }

        #region overrides

        /// <summary>Converts this object to a string.</summary>
        /// <returns>This object as a string.</returns>
        public override string ToString() {
            return Text;
        }

        #endregion overrides

        /// <summary>Gets the text if LtString is not null.</summary>
        /// <param name="lTString">The ltstring description.</param>
        public static string GetText(LtString lTString) {
            if (lTString != null) {
                return lTString.Text;
            }
            return string.Empty;
        }

        /// <summary>String to <see cref="LtString"/> implicit cast
        /// </summary>
        /// <param name="s">String</param>
        [SuppressMessage("Microsoft.Design", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Not useful")]
        public static implicit operator LtString(string s) {
            // A null string yields an LtString whose Id and Text are null, not a null reference.
            // IsNullOrEmpty reports true for it.
            return new LtString(s);
        }

    }
}
