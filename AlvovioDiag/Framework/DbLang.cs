using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace Alvovio.Diag.Framework
{
    public class DbLang : Db
    {
        private const string VarDelimiter = @"var|";  // should never be the first word in a string that is to be looked up
        private Var _VarList;

        /// <summary>
        /// Current language to be used for lookups
        /// </summary>
        public string IsoLang { get { return m_isoLang; } set { m_isoLang = value; } }
        private string m_isoLang = "en";

        private enum Type
        {
            State,
            DateTime
        }

        /// <summary>
        /// Opens read-only by default.
        /// </summary>
        public DbLang(string file, ObjectName source, bool read_only = true) : base(file,source,read_only)
        {

        }

        /// <summary>
        /// Generates the string "| [id]_LT [escaped_parameter...]" that will replace all tokens with
        /// literal strings when passed to Text() to retrieve the associated localized string with tokens replaced.
        /// </summary>
        /// <param name="id">Id that will be used to construct a token replaced with the associated strings.</param>
        /// <param name="parameters">The list of objects that will be inserted into the literal string at @id.</param>
        /// <returns>Literal string "| [id]_LT [escaped_parameter...]" that can be passed to Text()</returns>
        public static String BuildLT(String id, params object[] parameters)
        {
            // With no parameters the plain key is returned, for example BuildLT("Save") gives
            // "Save_LT". With parameters, BuildLT("Err", 5, "x") gives "| Err_LT|5|x". The leading
            // "| " routes Text to insert handling, where {1} and {2} in the text for Err_LT become
            // 5 and x.
            if (parameters.Length == 0)
            {
                return id + "_LT";
            }

            StringBuilder sb = new StringBuilder(string.Format("| {0}_LT", id));
            foreach (object o in parameters)
            {
                // A parameter that itself contains '|' splits into extra segments, which shifts
                // the numbers of later placeholders.
                sb.AppendFormat("|{0}", o);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Append locale key of string with the Language.Type.Base delimiter
        /// If key length is zero, do not append
        /// </summary>
        /// <param name="str">string key</param>
        /// <returns>appended string</returns>
        public String AppendLT(string str)
        {
            return Language.Append(str, Language.Type.Base);
        }

        /// <summary>
        /// Set from Lang key into item's text.  Language is set.
        /// </summary>
        /// <typeparam name="T">Item that is inherited from a Control.</typeparam>
        /// <param name="item">Item</param>
        /// <param name="langKey">name of key to look up</param>
        public void SetLangText<T>(T item, String langKey)
        {
            SetLangText(item, langKey,m_isoLang);
        }

        /// <summary>
        /// Set from Lang key into item's text.  Language is set.
        /// </summary>
        /// <typeparam name="T">Item that is inherited from a Control.</typeparam>
        /// <param name="item">Item</param>
        /// <param name="langKey">name of key to look up</param>
        /// <param name="isoLang">your iso Language for look up</param>
        public void SetLangText<T>(T item, String langKey, string isoLang)
        {
            Control ctrl = SdConvert.ChangeType<Control>(item);
            string txt = Text(langKey, isoLang);
            // A null or empty key gives empty text and leaves the control's text unchanged. A key
            // that is not found still gives the key itself.
            if (txt.Length > 0)
            {
                ctrl.Text = txt;
            }
        }

        public enum TableIsoType
        {
            IsoIsColumnName,
            IsoIsCaption,
            Joint = IsoIsColumnName
        }

        /// <summary>
        /// Fill a DataTable with ISO titles.  Each captions starts off being set to the column name.  Multiple
        /// captions are chained together for a single column.  If lang text could not be found then the
        /// column name is used.
        /// </summary>
        /// <param name="dt">Table to fill all the column headings with ISO</param>
        public void SetLangText(DataTable dt, TableIsoType tableIsoType = TableIsoType.IsoIsColumnName)
        {
            SetLangText(dt, m_isoLang, tableIsoType);
        }

        /// <summary>
        /// Fill a DataTable with ISO titles.  Each captions starts off being set to the column name.  Multiple
        /// captions are chained together for a single column.  If lang text could not be found then the
        /// column name is used.
        /// </summary>
        /// <param name="dt">Table to fill all the column headings with ISO</param>
        public void SetLangText(DataTable dt, string isoLang, TableIsoType tableIsoType = TableIsoType.IsoIsColumnName,
            bool change_header_names = true)
        {
            // LangTable does its work in its constructor, and the object is not kept.
            new LangTable(this, dt, isoLang, tableIsoType, change_header_names);
        }

        /// <summary>
        /// Language lookup from string.  This uses the m_isoLang (the language set upon constructing the
        /// database object) as the language to use to perform the look up.
        /// This function can be used to add localized message to a fixed string.
        /// </summary>
        /// <param name="langKey">Key used that is looked up.</param>
        /// <returns>Language text for that key.</returns>
        public String Text(String langKey)
        {
            return Text(langKey,m_isoLang);
        }

        /// <summary>
        /// Similar to Text(langKey), accepts any Var object, not just the trusted varlist
        /// </summary>
        public String Text(String langKey, String isoLang, Var varList)
        {
            // The list stays in the field and serves later lookups on this instance until it is
            // replaced.
            _VarList = varList;
            return Text(langKey, isoLang);
        }

        /// <summary>
        /// Language lookup from string.
        /// This function can be used to add localized message to a fixed string.
        /// </summary>
        /// <param name="langKey">Key used that is looked up.</param>
        /// <param name="isoLang">Iso value</param>
        /// <returns>Language text for that key.</returns>
        public String Text(String langKey, String isoLang)
        {
            // Null or empty keys give an empty string. Any space sends the key to segment
            // handling, so plain keys must not contain spaces.
            if (langKey != null && langKey.Length > 0)
            {
                if (langKey.Contains(" "))
                {
                    return LookupTextWithSpace(langKey, isoLang);
                }
                else
                {
                    return LookupText(langKey, isoLang);
                }
            }

            return "";
        }

        /// <summary>
        /// Dereferences a key from string.  This is not the same as calling Text.
        /// </summary>
        /// <param name="langKey">Key used that is looked up.</param>
        /// <param name="isoLang">Current iso</param>
        /// <returns>Language text for that key.</returns>
        private String LookupText(String langKey, String isoLang)
        {
            string text = "";

            // Falls back from isoLang to English and then to the key itself. Example: "Save_LT"
            // missing for both "de" and "en" returns "Save_LT".
            string tmp = GetText(langKey, isoLang);
            text = tmp;

            // If we failed to find the key, lookup in english
            if (text.Length == 0 && isoLang.CompareTo("en") != 0)
            {
                tmp = GetText(langKey, "en");
                text = tmp;
            }

            // If we failed to find the key, might be hardcoded
            if (text.Length == 0)
            {
                text = langKey;
            }

            return text;
        }

        /// <summary>
        /// Dereferences a key from string.
        /// Keys must start at beginning of the string.
        /// </summary>
        /// <param name="langKey">Key used that is looked up.</param>
        /// <param name="isoLang">Current iso</param>
        /// <returns>Language text for that key.</returns>
        private String LookupTextWithSpace(String langKey, String isoLang)
        {
            // "| " marks insert handling and "|? " marks choice handling. The marker is stripped
            // before the rest is split.
            if (langKey.StartsWith(@"| "))
            {
                return LookupTextWithInserts(langKey.Substring(2), isoLang);
            }
            else if (langKey.StartsWith(@"|? "))
            {
                return LookupTextChoiceWithInserts(langKey.Substring(3), isoLang);
            }

            StringBuilder text = new StringBuilder();
            // Splitting on single spaces turns runs of spaces into empty segments, each of which
            // adds one space, so inner spacing survives. Only the trailing space is trimmed.
            String[] segments = langKey.Split(' ');
            foreach (String seg in segments)
            {
                if (seg.EndsWith("_LT"))
                {
                    // Unlike LookupText, a key not found here yields empty text, with no English
                    // or key fallback.
                    text.Append(GetText(seg, isoLang) + " ");
                }
                else if (seg.StartsWith(VarDelimiter))
                {
                    text.Append(GetTextFromVar(seg) + " ");
                }
                else
                {
                    text.Append(seg + " ");
                }
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// Supports the insertion of escaped parameters that will      
        /// eventually be localized they are evaluated in this order:
        /// - Should it be an escaped lang string
        /// - Should it be an escaped variable
        /// - Should it be used as is, with the tokens left in
        /// @parameter:=
        /// - escaped_parameter | (escaped_parameter) 0........*
        /// - escaped_parameter= "|" 
        /// - (escaped_parameter)= parameter | else_parameter 
        /// - parameter=lang_lookup | var_lookup | literal_string : 
        /// </summary>
        /// <param name="langKey"></param>
        /// <param name="isoLang"></param>
        /// <returns></returns>
        private String LookupTextWithInserts(String langKey, String isoLang)
        {
            // Every segment, parameters included, is tried as a key. Any segment with no text is
            // used literally.
            string[] segments = langKey.Split('|');

            // If nothing's left, just return an empty string
            if (segments.Length == 0)
            {
                return "";
            }
            
            string[] substrings = Array.ConvertAll(segments, str => 
            {
                string text = GetText(str, isoLang);
                return (string.IsNullOrEmpty(text)) ? str : text; 
            });

            // Placeholders start at {1}, matching the segment index. {0} is left untouched.
            for (int i = 1; i < substrings.Length; i++)
            {
                substrings[0] = substrings[0].Replace("{" + i + "}", substrings[i]);
            }

            return substrings[0];
        }

        /// <summary>
        /// For "|? A_LT|B_LT|x", the text for A_LT is the template. If A_LT was not found, so that
        /// its text equals the key, the text for B_LT is used instead. Placeholders then start at
        /// {2}, so x replaces {2}.
        /// </summary>
        private String LookupTextChoiceWithInserts(String langKey, String isoLang)
        {
            string[] segments = langKey.Split('|');
            if (segments.Length == 0)
            {
                return "";
            }

            string [] substrings = Array.ConvertAll(segments, str =>
            {
                string text = GetText(str, isoLang);
                return (string.IsNullOrEmpty(text)) ? str : text;
            });

            // A single segment is returned as looked up, with no fallback and no inserts.
            if (substrings.Length == 1)
            {
                return substrings[0];
            }

            if (substrings[0].Equals(segments[0]))
            {
                substrings[0] = substrings[1];
            }

            for (var i = 2; i < substrings.Length; ++i)
            {
                substrings[0] = substrings[0].Replace("{" + i + "}", substrings[i]);
            }

            return substrings[0];
        }

        /// <summary>
        /// Looks up text from the localization database at current iso
        /// </summary>
        /// <returns>string at the lang key</returns>
        private String GetText(String langKey, String isoLang)
        {
            string txt = "";
            // Both values are quoted with EscapeSqlLiteral because they go straight into the SQL
            // text.
            string query = String.Format("SELECT Text From LangStrTbl where Iso = '{0}' AND Name = '{1}'",
                EscapeSqlLiteral(isoLang), EscapeSqlLiteral(langKey));
            try
            {
                // No matching row and any error both give an empty string.
                txt = Sql.ExecuteScalar<String>(this, query) ?? "";
                // Stored text containing a var| segment is expanded again, which resolves its _LT
                // and var| segments.
                if (txt.Contains(VarDelimiter))
                {
                    txt = LookupTextWithSpace(txt,isoLang);
                }
            }
            catch (Exception)
            {
            }
            return txt;
        }

        private String GetTextFromVar(String text)
        {
            String result = text;
            // Expects exactly var|source|name, for example var|setting|Timeout. Any other shape is
            // returned unchanged.
            String[] vars = text.Split('|');
            if (vars.Length == 3)
            {
                if (vars[1].Equals("varlist"))
                {
                    try
                    {
                        // Failures, including when no list has been set through Text, keep the raw
                        // segment.
                        result = _VarList.Get<String>(vars[2]);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (vars[1].Equals("db"))
                {
                    result = DbVar.Get<string>(this, vars[2]);
                }
                else if (vars[1].Equals("setting"))
                {
                    // A setting that cannot be found gives null, which appends as empty text.
                    result = GetSetting<string>(this, vars[2]);
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up a product setting by its lookup name.
        /// </summary>
        /// <returns>The setting value, or the default value if it can not be found.</returns>
        private T GetSetting<T>(Db db, string lookupName)
        {
            Sql sql = new Sql(db, "SdProdSettingTbl");
            sql.AddFields("SdProdSettingTbl.TypeI", "SdProdSettingTbl.StateI", "SdProdSettingTbl.Value");
            sql.Where.And("SdProdSettingTbl.LookupName", SqlWhere.Operator.Equal, lookupName);

            try
            {
                // Only the first matching row is used. Errors other than DbException propagate.
                DataTable dt = sql.ExecuteRows(DbException.Throw.Yes);
                if (dt.Rows.Count > 0)
                {
                    // Type here is the private enum, not System.Type. TypeI selects how the row is
                    // read.
                    Type type = SdConvert.ChangeType<Type>(dt.Rows[0].ItemArray[0].ToString());
                    switch (type)
                    {
                        case Type.State:
                            return SdConvert.ChangeType<T>(dt.Rows[0].ItemArray[1].ToString());
                        case Type.DateTime:
                            // Value holds ticks, with 0L passed to SdConvert as the fallback. new
                            // DateTime gives Unspecified kind, which ToLocalTime treats as UTC.
                            DateTime time = new DateTime(SdConvert.ChangeType<long>(dt.Rows[0].ItemArray[2].ToString(), 0L));
                            return SdConvert.ChangeType<T>(time.ToLocalTime().ToString());
                        default:
                            break;
                    }
                }
            }
            catch (DbException)
            {
            }
            // Also returned for an unknown type and when no row matches.
            return default(T);
        }

        public static void PrepDataTable(DataTable dt)
        {
            // Resets each caption to its column name, the starting point onto which SetLangText
            // chains captions.
            foreach (DataColumn col in dt.Columns)
            {
                col.Caption = col.ColumnName;
            }
        }
    }
}
