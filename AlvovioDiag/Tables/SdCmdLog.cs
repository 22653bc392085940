using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One log entry of a script command, stamped with the local time when it is made. CmdIdFk is
    /// the SdCmdTbl row of the command, 0 when the entry belongs to no command row.
    /// </summary>
    public class SdCmdLog : TableRow<SdCmdLog, SdCmdLogTbl>
    {
        [FieldProperty(typeof(SdCmdLogTbl), SdCmdLogTbl.Fields.CmdIdFK)]
        public long CmdIdFk { get; set; }

        [FieldProperty(typeof(SdCmdLogTbl), SdCmdLogTbl.Fields.Source_LTH)]
        public ObjectName Source { get; set; }

        [FieldProperty(typeof(SdCmdLogTbl), SdCmdLogTbl.Fields.Time_LTH)]
        public DateTime Time { get; set; }

        /// <summary>
        /// Stored as its number and, like DbLog does, as its name.
        /// </summary>
        [FieldProperty(typeof(SdCmdLogTbl), SdCmdLogTbl.Fields.EntryTypeI, SdCmdLogTbl.Fields.EntryType_LTH)]
        public SdCmdLogTbl.EntryType EntryType { get; set; }

        [FieldProperty(typeof(SdCmdLogTbl), SdCmdLogTbl.Fields.Entry_LTH)]
        public string Entry { get; set; }

        public SdCmdLog()
        {
            Time = DateTime.Now;
        }

        public SdCmdLog(ObjectName source, SdCmdLogTbl.EntryType entryType, string entry)
            : this(0, source, entryType, entry)
        {
        }

        public SdCmdLog(long cmdIdFk, ObjectName source, SdCmdLogTbl.EntryType entryType, string entry)
            : this()
        {
            CmdIdFk = cmdIdFk;
            Source = source;
            EntryType = entryType;
            Entry = entry;
        }
    }

    /// <summary>
    /// Log entry made by a script command through ScriptCmd.Log, which sets CmdIdFk to the
    /// command's row before writing it.
    /// </summary>
    public class CmdLogEntry : SdCmdLog
    {
        public CmdLogEntry()
        {
        }

        public CmdLogEntry(ObjectName source, SdCmdLogTbl.EntryType entryType, string entry)
            : base(source, entryType, entry)
        {
        }
    }
}
