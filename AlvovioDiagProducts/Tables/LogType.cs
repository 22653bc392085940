using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A kind of parsed log entry and the names of its columns.
    /// </summary>
    public class LogType : TableRow<LogType, LogTypeTbl>
    {
        [FieldProperty(typeof(LogTypeTbl), LogTypeTbl.Fields.Name_LTHD)]
        public string Name { get; set; }

        /// <summary>
        /// Column names, comma separated
        /// </summary>
        [FieldProperty(typeof(LogTypeTbl), LogTypeTbl.Fields.Columns_LTH)]
        public string Columns { get; set; }

        public LogType()
        {
        }

        public LogType(string name, string columns)
        {
            Name = name;
            Columns = columns;
        }

        /// <summary>
        /// Writes the row and returns this log type.
        /// </summary>
        public new LogType Write(Db db)
        {
            base.Write(db);
            return this;
        }

        /// <summary>
        /// The log type of this name, or null when it is not registered.
        /// </summary>
        public static LogType Lookup(Db db, string name)
        {
            SqlWhere where = new SqlWhere();
            where.And(LogTypeTbl.Name_LTHD, SqlWhere.Operator.Equal, name);
            return Lookup(db, where, null);
        }
    }
}
