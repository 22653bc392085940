/*
 * Loads a delimited text log into a DataTable whose columns come from the registered SdLogField
 * list, then passes that table to each registered SdLogCondition. Both fields and conditions must
 * be added before Execute, which rebuilds the table from the file on every call. ParseLine, which
 * subclasses may override, splits each line. A line whose values don't fit the columns is dropped
 * without notice. ResultCode and ResultText live on each condition, for a subclass's Execute to
 * fill in.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Result of a log condition. The values are report statuses (SdRptTbl.StatusType), which the
    /// report takes as the test status.
    /// </summary>
    public enum ResultCode
    {
        SubTestPassed = (int)Tables.SdRptTbl.StatusType.Ok,
        SubTestFailed = (int)Tables.SdRptTbl.StatusType.Error
    }

    public class SdLogCondition
    {
        public ResultCode ResultCode { get; set;}
        public string ResultText { get; set;}
        public string TestID { get; set; }

        public SdLogCondition()
        {
            ResultCode = (ResultCode)8; //Default value as not executed result
            ResultText = "";
        }

        public virtual void Execute(DataTable dt)
        {
        }
    }

    public class SdLogParser
    {
        public string LogFileName { get; set; }
        public char Delimiter { get; set; }

        private DataTable _db;
        private List<SdLogField> DbFields;
        private List<SdLogCondition> Tests;

        public SdLogParser()
        {
            _db = null;
            LogFileName = null;
            Delimiter = ','; //Default delimiter
            DbFields = new List<SdLogField>();
            Tests = new List<SdLogCondition>();
        }

        public SdLogParser(string logfile, char delimit)
        {
            _db = null;
            LogFileName = logfile;
            Delimiter = delimit;
            DbFields = new List<SdLogField>();
            Tests = new List<SdLogCondition>();
        }

        private void CreateDb()
        {
            // Without a file name or any columns there is nothing to build, and _db keeps its
            // previous value.
            if (LogFileName == null || DbFields.Count <= 0)
            {
                return;
            }

            try
            {
                // FileShare.ReadWrite lets the log be opened while another writer still holds it
                // open.
                using (StreamReader objREader = new StreamReader(new FileStream(LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string line;
                    Object[] datarow;
                    DataTable dt = new DataTable("LogParserTable");
                    foreach (SdLogField lf in DbFields)
                    {
                        // Column order follows AddField order, and values from ParseLine are
                        // matched to columns by position.
                        dt.Columns.Add(lf.ColumnName, lf.DataType);
                    }
                    while ((line = objREader.ReadLine()) != null)
                    {
                        if (line.Length > 0)
                        {
                            try
                            {
                                // Example: with columns (string Name, int Count), line "a,7" gives
                                // row ("a", 7); "a,x" fails to convert and a line with three
                                // values exceeds the columns, so both are skipped.
                                datarow = ParseLine(line);
                                dt.Rows.Add(datarow);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Only a fully read file replaces _db; if opening or reading throws, the
                    // exception is swallowed and any table from an earlier run stays.
                    _db = dt;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }
        }

        virtual public Object[] ParseLine(string line)
        {
            // Values stay strings; the DataTable converts them to each column's type when the row
            // is added.
            Object[] fields = line.Split(Delimiter);
            return fields;
        }

        public void AddField(SdLogField field)
        {
            if (field != null)
            {
                DbFields.Add(field);
            }
        }

        public void AddTestCondition(SdLogCondition test)
        {
            if (test != null)
            {
                Tests.Add(test);
            }
        }

        public void Execute()
        {
            if (DbFields.Count <= 0 || Tests.Count <= 0)
            {
                return;
            }

            // The table is rebuilt from the file on every Execute, so changes to the log since the
            // last run are picked up.
            CreateDb();
            if (_db == null)
            {
                return;
            }

            foreach (SdLogCondition test in Tests)
                test.Execute(_db);
        }

        public List<SdLogCondition> GetTests()
        {
            // Returns the live list, so callers read each condition's result after Execute.
            return Tests;
        }
    }

    public class SdLogField
    {
        public Type DataType { get; set; }
        public string ColumnName { get; set; }

        public SdLogField(Type type, string name)
        {
            DataType = type;
            ColumnName = name;
        }
    }
}
