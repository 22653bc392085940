using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Settings of each Windows Firewall with Advanced Security profile (domain, private, public).
    /// </summary>
    public class WinFw2Profiles : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32)]
            ProfileTypeI,

            [FieldEnum(FieldType.fstring)]
            ProfileType_LTHD,

            [FieldEnum(FieldType.fbool)]
            FirewallEnabled_LTH,

            [FieldEnum(FieldType.fbool)]
            BlockAllInboundTraffic_LTH,

            [FieldEnum(FieldType.fbool)]
            NotificationsDisabled_LTH,

            [FieldEnum(FieldType.fbool)]
            UnicastResponsesDisabled_LTH,

            [FieldEnum(FieldType.fint32)]
            DefaultInboundActionI,

            [FieldEnum(FieldType.fstring)]
            DefaultInboundAction_LTHD,

            [FieldEnum(FieldType.fint32)]
            DefaultOutboundActionI,

            [FieldEnum(FieldType.fstring)]
            DefaultOutboundAction_LTHD,

            [FieldEnum(FieldType.fstring)]
            ExcludedInterfaces_LTH
        };

        private const String _tableName = "WinFw2Profiles";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ProfileTypeI { get { return (new Field(_tableName, Fields.ProfileTypeI)); } }
        public static Field ProfileType_LTHD { get { return (new Field(_tableName, Fields.ProfileType_LTHD)); } }
        public static Field FirewallEnabled_LTH { get { return (new Field(_tableName, Fields.FirewallEnabled_LTH)); } }
        public static Field BlockAllInboundTraffic_LTH { get { return (new Field(_tableName, Fields.BlockAllInboundTraffic_LTH)); } }
        public static Field NotificationsDisabled_LTH { get { return (new Field(_tableName, Fields.NotificationsDisabled_LTH)); } }
        public static Field UnicastResponsesDisabled_LTH { get { return (new Field(_tableName, Fields.UnicastResponsesDisabled_LTH)); } }
        public static Field DefaultInboundActionI { get { return (new Field(_tableName, Fields.DefaultInboundActionI)); } }
        public static Field DefaultInboundAction_LTHD { get { return (new Field(_tableName, Fields.DefaultInboundAction_LTHD)); } }
        public static Field DefaultOutboundActionI { get { return (new Field(_tableName, Fields.DefaultOutboundActionI)); } }
        public static Field DefaultOutboundAction_LTHD { get { return (new Field(_tableName, Fields.DefaultOutboundAction_LTHD)); } }
        public static Field ExcludedInterfaces_LTH { get { return (new Field(_tableName, Fields.ExcludedInterfaces_LTH)); } }
    }
}
