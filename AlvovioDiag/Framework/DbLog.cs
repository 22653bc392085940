/*
 * Adds one SdCmdLogTbl row holding the local time, the entry type as number and as text, and a
 * message.
 */
using System;

namespace Alvovio.Diag.Framework
{
    public class DbLog
    {
        public enum EntryType
        {
            Exception = 0,
            PluginLoad = 1,
            Rebooting = 2,
            ReturnFromReboot = 3,
            /// <summary>
            /// Aliases share values: Error logs as 0, Info as 1 and UserScan as 3, and ToString may
            /// give either name.
            /// </summary>
            Error = Exception,
            Info = PluginLoad,
            UserScan = ReturnFromReboot
        };

        public static void Entry(Db db, EntryType type, ObjectName source, String message)
        {
            Sql sql = new Sql(db, "SdCmdLogTbl");
            sql.AddField("Time_LTH", new FieldValue(DateTime.Now));
            sql.AddField("EntryTypeI", new FieldValue((int)type));
            sql.AddField("EntryType_LTH", type.ToString());
            sql.AddField("Entry_LTH", message);
            sql.Insert(DbException.Throw.No);
        }
    }
}
