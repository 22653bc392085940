/*
 * Holds the pieces of a SQL view definition as plain settable strings: table, selected fields,
 * join, where clause and ordering, along with its path and source. Nothing here combines them.
 */
using Alvovio.Diag.Tables;
using System.IO;
using System.Xml.XPath;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Summary description for ScSqlView.
    /// </summary>
    public class ScSqlView
	{
        #region Properties
        public string Path { get; set; }

        public string ViewSource { get; set; }
        public string SqlTable { get; set; }
        public string SqlSelectFields { get; set; }
        public string SqlOrderBy { get; set; }
        public string SqlWhere { get; set; }
        public string SqlJoin { get; set; }
        #endregion //Content
	}
}
