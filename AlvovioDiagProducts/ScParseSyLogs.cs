/*
 * Parses collected client log files into log table rows, with each file deciding its own log type.
 * Run gathers the configured files through a ScTextFiles collector and sets progress to the total
 * file count. Inside one transaction it opens each file as a structured log. Files that open have
 * their type registered and their entries written; the rest are ignored.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Views;
using System.Windows.Markup;

namespace Alvovio.Diag.Products
{
    [ContentProperty("Files")]
    public class ScParseSyLogs : Collector
    {
        public System.Collections.Generic.List<string> Groups { get; set; }
        public System.Collections.Generic.List<Os.ScTextFile> Files { get; set; }

        public ScParseSyLogs()
        {
            Groups = new System.Collections.Generic.List<string>();
            Files = new System.Collections.Generic.List<ScTextFile>();
        }
        
        public override Tables.SdCmdTbl.Status Run()
        {            
            // for collecting logs
            ScTextFiles tff = new ScTextFiles();
            // the id of tff is used for creating the subfolder so make sure it doesn't change and it's updated every run
            // note that this is not generic(e.g. ScParseSyLogs will produce identical PKs)
            tff.Name = "EPClient_" + "ScParseSyLogs";
                
            tff.Groups.AddRange(Groups);
            tff.Files.AddRange(Files);
            
            // for db access
            tff.DirectCmd(new ObjectName(), null);

            // new to create new row in UiView later on
            Sql.TransactionBegin(Db);
            try
            {
                // count all log files
                int _numlogs = 0;
                foreach (Os.ScTextFile _logs in tff.Files)
                {
                    _numlogs += _logs.FileIdList.Count;
                }
                // One progress step per file id, incremented before each file is parsed.
                App.Current.ProgressSubItem.Reset(Progress.ModeType.Percent, "Parsing SEP client logs", _numlogs);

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
                // Closes the transaction even if a step throws.
                Sql.TransactionEnd(Db);
            }

            return Tables.SdCmdTbl.Status.Success;
        }

        /// <summary>
        /// Registers the type and its view together, and only when the type's name is absent, so
        /// files of an already known log kind add no new rows here; the view path ends with the
        /// log's own name.
        /// </summary>
        private void RegisterLogType(EPClientLog.SyLog log)
        {
            if ((LogType.Lookup(Db, log.LogName)) == null)
            {
                new LogType(log.LogName, log.ColumnsList).Write(Db);
                new ScLogView(log.LogName, new ObjectName(), @"Applications_LT\Alvovio_LT\EPClient_LT\ParsedLogs_LT\" + log.LogName).Write(Db);
            }
        }

        private void ParseLogFile(Int64 uid)
        {
            try
            {
                if (uid != 0)
                {
                    Blob _log = Os.TextFileCollector.GetFileData(Db, uid, Tables.FsFiles.FormatType.Text);
                    // Only non-empty data is passed on; id 0 is skipped before any lookup.
                    if (_log != null && _log.data != null && _log.data.Length > 0)
                    {
                        // check if valid sylink log
                        EPClientLog.SyLog _log_new = EPClientLog.SyLog.OpenLog(_log.data);
                        // OpenLog gives null for data it does not take as a log, and such files
                        // are dropped silently; exceptions from any file are swallowed so parsing
                        // continues with the next.
                        if (_log_new != null)
                        {
                            RegisterLogType(_log_new);
                            foreach (Tables.LogEntry _entry in _log_new)
                            {
                                _entry.Write(Db);
                            }
                        }
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }
    }    
}
