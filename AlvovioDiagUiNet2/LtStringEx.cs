using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// A language string with arguments: the translated text is a format string ("{0} ...")
    /// filled with the arguments. The static helpers translate a key at once.
    /// </summary>
    public class LtStringEx : LtString
    {
        object[] _Args;

        public LtStringEx(string id, params object[] args)
            : base(id)
        {
            _Args = args;
        }

        /// <summary>
        /// The translated text with the arguments put in.
        /// </summary>
        public new string Text
        {
            get { return Fill(base.Text, _Args); }
        }

        /// <summary>
        /// Translates the key into the language, and returns the text with the arguments put in.
        /// </summary>
        public new string SetTranslation(string isoLang, DbLang dbLang)
        {
            base.SetTranslation(isoLang, dbLang);
            return Text;
        }

        /// <summary>
        /// The text of a key in the language iso (the app's language when null), read from dbLang
        /// (the session database when null). Text that is not a language key, and a key with no
        /// text, come back as they are.
        /// </summary>
        public static string Translate(string key, string iso = null, DbLang dbLang = null)
        {
            if (string.IsNullOrEmpty(key) || !Language.IsTextType(key, Language.Type.LT))
            {
                return key;
            }

            if (dbLang != null)
            {
                return dbLang.Text(key, iso ?? App.Current.Iso);
            }
            if (iso == null)
            {
                return SdTranslation.Text(key);
            }

            try
            {
                using (DbLang lang = App.Current.Sdb.OpenDbLang())
                {
                    return lang.Text(key, iso);
                }
            }
            catch (Exception)
            {
                return key;
            }
        }

        /// <summary>
        /// The translated text of the key filled with the arguments.
        /// </summary>
        public static string Format(string key, params object[] args)
        {
            return Fill(Translate(key), args);
        }

        static string Fill(string text, object[] args)
        {
            if (text == null || args == null || args.Length == 0)
            {
                return text;
            }
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                // A text with no place for the arguments (or with stray braces) gets them appended.
                return text + " " + string.Join(" ", Array.ConvertAll(args, a => Convert.ToString(a)));
            }
        }
    }
    /// <summary>
    /// Translation of texts held as plain strings (language keys, or texts that are no key and
    /// stay as they are), as LtString translates its Id.
    /// </summary>
    public static class LtStringExtensions
    {
        /// <summary>
        /// The text in the language dbLang is open for.
        /// </summary>
        public static string Translate(this string text, DbLang dbLang)
        {
            return LtStringEx.Translate(text, dbLang.IsoLang, dbLang);
        }

        /// <summary>
        /// The text in the language isoLang; with no language or no database the text as it is.
        /// </summary>
        public static string SetTranslation(this string text, string isoLang, DbLang dbLang)
        {
            if (isoLang == null || dbLang == null)
            {
                return text;
            }
            return LtStringEx.Translate(text, isoLang, dbLang);
        }
    }
}
