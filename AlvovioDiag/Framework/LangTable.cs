namespace Alvovio.Diag.Framework {
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// LangTable transforms a *_LTH column into orginal Database Language (i.e. eng_US).
    ///
    /// LangTable transforms a table ->
    ///  a column header from Text_LTH to eng_US
    ///    and each row value from *_LT to eng_US
    /// </summary>
    internal class LangTable {

        /// <summary>Initializes new instance of LangTable for the database language.</summary>
        /// <param name="dbLang">Name of the Lang database.</param>
        /// <param name="dt">DataTable to be converted.</param>
        /// <param name="isoLang">Language to convert to</param>
        /// <param name="tableIsoType">(optional) how to convert the headers.</param>
        /// <param name="change_header_names">(optional) The change header names indicator.</param>
        public LangTable(DbLang dbLang, DataTable dt, string isoLang, DbLang.TableIsoType tableIsoType = DbLang.TableIsoType.IsoIsColumnName, bool change_header_names = true) {
            m_dbLang = dbLang;
            m_dt = dt;
            m_isoLang = isoLang;
            this._TableIsoType = tableIsoType;
            this.transform_headers = change_header_names;
            // All translation happens here, in the constructor. The DataTable passed in is
            // modified in place; the caller gets no copy.
            ColHeaders();
        }

        /// <summary>The lookup dictionary.</summary>
		private Dictionary<string, string> _lookupDictionary = new Dictionary<string, string>();

        /// <summary>The database language</summary>
        private DbLang m_dbLang;

        // output
        /// <summary>The DataTable</summary>
        private DataTable m_dt;

        /// <summary>The ISO language</summary>
        private string m_isoLang;

        /// <summary>The type of the table ISO</summary>
        private DbLang.TableIsoType _TableIsoType;

        /// <summary>The  transform headers indicator.</summary>
        private Boolean transform_headers;

        /// <summary>Column headers.</summary>
        private void ColHeaders() {
            // Position of the current column, passed to ColData to index ItemArray. It advances
            // for every column, whether or not that column is translated.
            int i = 0;
            string s;
            foreach (DataColumn dc in m_dt.Columns) {
                // With IsoIsColumnName the column name is both read and rewritten. Otherwise the
                // caption is used, so ColumnName stays unchanged for lookups.
                s = (this._TableIsoType == DbLang.TableIsoType.IsoIsColumnName) ? dc.ColumnName : dc.Caption;
                if (Field.IsEitherLT_x(s)) {
                    // Columns for which Field.IsLT_Header is true get only their header
                    // translated. Their row values are left as stored.
                    if (!Field.IsLT_Header(s)) {
                        // perform a row replacement when necessary and subsequently replace the header too
                        ColData(i);
                    }
                    if (transform_headers) {
                        if (this._TableIsoType == DbLang.TableIsoType.IsoIsColumnName) {
                            dc.ColumnName = m_dbLang.Text(s, m_isoLang);
                        } else {
                            dc.Caption = m_dbLang.Text(s, m_isoLang);
                        }
                    }
                }
                i++;
            }
            // Accepting changes makes the translated values the rows' original state, so they
            // don't appear as pending edits.
            m_dt.AcceptChanges();
        }

        /// <summary>Column data.</summary>
        /// <param name="columnIndex">Zero-based index of the column.</param>
        private void ColData(int columnIndex) {
            string translation;
            string sourceValue;
            foreach (DataRow dr in m_dt.Rows) {
                translation = String.Empty;
                // ItemArray builds a fresh copy of the row for each cell read. A DBNull cell
                // becomes an empty string here.
                sourceValue = dr.ItemArray[columnIndex].ToString();
                try {
                    // The cache is shared by every column of this table, so a value met in an
                    // earlier column reuses its translation.
                    if (!_lookupDictionary.TryGetValue(sourceValue, out translation)) {
                        translation = m_dbLang.Text(sourceValue, m_isoLang);
					    _lookupDictionary.Add(sourceValue, translation);
				    }
                } catch (Exception e) { translation = String.Empty; }
                // An empty translation leaves the stored value in place.
                if (translation.Length > 0) {
                    dr[columnIndex] = (object)translation;
				}
            }
        }
    }
}
