/*
 * Loads rows into the database from XML in which each element is one row: the element name is the
 * table and each attribute is a column. The constructor reads the attributes of the element the
 * reader is on and builds a literal INSERT and an UPDATE with no WHERE clause. The static
 * InsertXml overloads open a file or stream, walk every element except those named Data and run
 * each non-empty INSERT through Sql. Exceptions are caught at each level, so a row that fails to
 * insert is skipped and the remaining rows continue.
 */
using System;
using System.Data.Common;
using System.Xml;
using System.Dynamic;
using System.Text;
namespace Alvovio.Diag.Framework
{
    public class XmlToSql
    {
#region Member functions
        private string m_sqlInsert;
        private string m_sqlUpdate;

        public XmlToSql(XmlTextReader tr){
            StringBuilder sqlColumns = new StringBuilder();
            StringBuilder sqlValues = new StringBuilder();
            StringBuilder sqlUpdates = new StringBuilder();
            // The table name is taken before MoveToFirstAttribute, after which LocalName names the
            // current attribute instead.
            string tablename = tr.LocalName;

            if(tr.MoveToFirstAttribute())
            {
                do
                {
                    // Every value goes through SqlInst.EscapeValues and is wrapped in single
                    // quotes, so each column is written as a string literal whatever its type.
                    string val = string.Format("'{0}'", SqlInst.EscapeValues(tr.Value));
                    if(sqlColumns.Length > 0){
                        sqlColumns.Append(",");
                        sqlValues.Append(",");
                        sqlUpdates.Append(",");
                    }
                    sqlColumns.Append(tr.LocalName);
                    sqlValues.Append(val);
                    sqlUpdates.Append(string.Format("{0}={1}", tr.LocalName, val));
                } while(tr.MoveToNextAttribute());
            }
            // An element with no attributes, such as <Row/>, leaves both statements empty, and
            // InsertXml then runs nothing for it.
            if (tablename.Length > 0 && sqlColumns.Length > 0) {
                m_sqlInsert = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tablename, sqlColumns.ToString(), sqlValues.ToString());
                m_sqlUpdate = string.Format("Update {0} SET {1}", tablename, sqlUpdates.ToString());
            } else {
                m_sqlInsert = "";
                m_sqlUpdate = "";
            }
        }
    
        public string SqlInsert {
            get {return m_sqlInsert;}
        }
    
        public string SqlUpdate {
            get {return m_sqlUpdate;}
        }
#endregion //Member functions

#region static functions
        public static void InsertXml(Db db, string file){
            try {
                XmlTextReader tr = new XmlTextReader(file);
                // With no resolver the reader does not fetch external resources such as DTDs.
                tr.XmlResolver = null;
                InsertXml(db, tr);
            } catch(Exception){
            }
        }

        /// <summary>
        /// As with the file overload, any exception from opening or reading is caught and the call
        /// returns normally.
        /// </summary>
        public static void InsertXml(Db db, System.IO.Stream stream){
            try {
                XmlTextReader tr = new XmlTextReader(stream);
                tr.XmlResolver = null;
                InsertXml(db, tr);
            } catch(Exception){
            }
        }

        public static void InsertXml(Db db, XmlTextReader xmlTr){
            XmlToSql t2sql = null;
            Sql sql = new Sql(db);
            try {
                while(xmlTr.Read()) {
                    // The constructor leaves the reader on an attribute; the next Read moves on to
                    // the following node, so nested elements each become a row.
                    if (xmlTr.NodeType != XmlNodeType.Element || xmlTr.Name.Equals("Data")) continue;
                    t2sql = new XmlToSql(xmlTr);
                    if (t2sql.SqlInsert.Length > 0) {
                        // A failing INSERT, such as one for a duplicate key, is caught here, so
                        // only that row is lost.
                        try{
                            sql.ExecuteNonScalar(t2sql.SqlInsert);
                        } catch (Exception) {
                        }
                    }
                }
            }
            finally {
                // The reader is closed here even though the caller created it, also when Read
                // throws, whose exception then reaches the calling overload's catch.
                if (xmlTr != null) xmlTr.Close();
            }
        }
#endregion
    }
}
