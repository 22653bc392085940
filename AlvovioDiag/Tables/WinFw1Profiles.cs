using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Settings of each profile of the Windows Firewall older interface; ProfileI holds the
    /// NetFwProfileType value.
    /// </summary>
    public class WinFw1Profiles : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            ProfileI,

            [FieldEnum(FieldType.fstring)]
            Profile_LTHD,

            [FieldEnum(FieldType.fbool)]
            FirewallEnabled_LTH,

            [FieldEnum(FieldType.fbool)]
            ExceptionsNotAllowed_LTH,

            [FieldEnum(FieldType.fbool)]
            NotificationsDisabled_LTH,

            [FieldEnum(FieldType.fbool)]
            UnicastResponsesDisabled_LTH
        };

        private const String _tableName = "WinFw1Profiles";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ProfileI { get { return (new Field(_tableName, Fields.ProfileI)); } }
        public static Field Profile_LTHD { get { return (new Field(_tableName, Fields.Profile_LTHD)); } }
        public static Field FirewallEnabled_LTH { get { return (new Field(_tableName, Fields.FirewallEnabled_LTH)); } }
        public static Field ExceptionsNotAllowed_LTH { get { return (new Field(_tableName, Fields.ExceptionsNotAllowed_LTH)); } }
        public static Field NotificationsDisabled_LTH { get { return (new Field(_tableName, Fields.NotificationsDisabled_LTH)); } }
        public static Field UnicastResponsesDisabled_LTH { get { return (new Field(_tableName, Fields.UnicastResponsesDisabled_LTH)); } }
    }
}
