/*
 * Parses collected endpoint-client AV log files into rows of a log table in the diagnostics
 * database. Run gathers the configured groups and files through a ScTextFiles collector. Inside
 * one transaction it makes sure the log type and its view exist, sets progress to the total file
 * count and parses each collected file line by line. Every non-empty line becomes one LogEntry
 * built by the client's AV line parser.
 */
using System;
using System.Xml.Serialization;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Views;
using System.Text;
using System.Windows.Markup;

namespace Alvovio.Diag.Products
{
    [ContentProperty("Files")]
    public class ScParseAVLogs : Collector
    {
        public System.Collections.Generic.List<string> Groups { get; set; }
        public System.Collections.Generic.List<Os.ScTextFile> Files { get; set; }

        public ScParseAVLogs()
        {
            Groups = new System.Collections.Generic.List<string>();
            Files = new System.Collections.Generic.List<ScTextFile>();
        }

        public override Tables.SdCmdTbl.Status Run()
        {
            // for collecting logs
            ScTextFiles tff = new ScTextFiles();
            // the id of tff is used for creating the subfolder so make sure it doesn't change and it's updated every run
            // note that this is not generic(e.g. ScParseAVLogs will produce identical PKs)
            tff.Name = "EPClient_" + "ScParseAVLogs";
                
            tff.Groups.AddRange(Groups);
            tff.Files.AddRange(Files);
            
            // for db access
            tff.DirectCmd(new ObjectName(), null);

            // new to create new row in UiView later on
            Sql.TransactionBegin(Db);
            
            try
            {
                // add tables
                LogType _log_type;

                _log_type = LogType.Lookup(Db, "EPClient_AVLogs_LT");
                // The log type is created only on first use, with the AV parser's column list;
                // later runs reuse the stored one.
                if (_log_type == null)
                {
                    _log_type = new LogType("EPClient_AVLogs_LT", EPClientLog.AV.GetColumnsList()).Write(Db);
                }

                // The view row is written on every run, unlike the log type, which is written only
                // when missing.
                new ScLogView("EPClient_AVLogs_LT", new ObjectName(), @"Applications_LT\Alvovio_LT\EPClient_LT\ParsedLogs_LT\EPClient_AVLogs_LT").Write(Db);

                // count all log files
                int _numlogs = 0;
                foreach (Os.ScTextFile _logs in tff.Files)
                {
                    _numlogs += _logs.FileIdList.Count;
                }
                // The progress total is the number of file ids across all files, matching one
                // Increment per file below.
                App.Current.ProgressSubItem.Reset(Progress.ModeType.Percent, "Parsing AV logs", _numlogs);

                // collect all
                foreach (Os.ScTextFile _datFile in tff.Files)
                {
                    foreach (long _fileId in _datFile.FileIdList)
                    {
                        App.Current.ProgressSubItem.Increment();
                        ParseLogFile(_fileId);
                    }
                }
            }
            finally
            {
                // Ends the transaction even when parsing throws.
                Sql.TransactionEnd(Db);
            }
            return Tables.SdCmdTbl.Status.Success;
        }

        private void ParseLogFile(Int64 uid)
        {
            try
            {
                // Id 0, missing data, data with no encoding and text that fails to convert are all
                // skipped; any exception is swallowed so one bad file does not stop the rest.
                if (uid != 0)
                {
                    Blob _log = Os.TextFileCollector.GetFileData(Db, uid, Tables.FsFiles.FormatType.Text);
                    if (_log != null && _log.Encoding != Blob.EncodingType.None)
                    {
                        String _log_str;
                        if (_log.TryToString(out _log_str))
                        {
                            ParseLogLines(_log_str);
                        }
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        private void ParseLogLines(string log)
        {
            Char[] _splitters = { '\n', '\r' };

            // Splits on \r and \n singly, so a \r\n pair yields an empty span that is skipped. For
            // "a\r\nb": start 0 finds 1, line "a", start 2; that finds 2, nothing, start 3; no
            // splitter remains so pos is 4, line "b", start 5 ends the loop. Empty text never
            // enters the loop.
            for (int _start = 0; ((_start >= 0) && (_start < log.Length)); )
            {
                int _pos = log.IndexOfAny(_splitters, _start);
                if (_pos < 0)
                {
                    _pos = log.Length;
                }

                if (_pos != _start)
                {
                    string _line = log.Substring(_start, _pos - _start);

                    ParseLogLine(_line);
                }
                _start = _pos + 1;
            }
        }

        private void ParseLogLine(string logline)
        {
            DateTime _logtime;

            System.Collections.Generic.List<string> _log = EPClientLog.AV.ParseLine(logline, out _logtime);

            new LogEntry(_logtime, "EPClient_AVLogs_LT", _log).Write(Db);
        }

        /// <summary>
        /// Flattens a sorted key-to-values map into one string, taking keys in sorted order and
        /// emitting a key once per value it holds, with ", " and "=" passed as delimiters.
        /// </summary>
        private string Expand(System.Collections.Generic.SortedDictionary<string, System.Collections.Generic.LinkedList<string>> logentry)
        {
            StringBuilder _expanded = new StringBuilder();

            foreach (string _key in logentry.Keys)
            {
                foreach (string _value_s in logentry[_key])
                {
                    SdStringBuilder.AppendDelimited (_expanded, _key, ", ");
                    SdStringBuilder.AppendDelimited (_expanded, _value_s, "=");
                }
            }
            return _expanded.ToString();
        }
    }
}
