using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.CommandTasks;
using Alvovio.Diag.Framework.WinApi.WindowsFirewall;
using Alvovio.Diag.Framework.WinApi.WindowsFirewall.V2;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// One profile of the Windows Firewall with Advanced Security, read either from the live
    /// policy or from a WinFw2Profiles row.
    /// </summary>
    public class Fw2Profile
    {
        internal Fw2Profile(INetFwPolicy2 policy, NetFwProfileType2 type)
        {
            ProfileType = type;
            FirewallEnabled = policy.get_FirewallEnabled(type);
            BlockAllInboundTraffic = policy.get_BlockAllInboundTraffic(type);
            NotificationsDisabled = policy.get_NotificationsDisabled(type);
            UnicastResponsesDisabled = policy.get_UnicastResponsesToMulticastBroadcastDisabled(type);
            DefaultInboundAction = policy.get_DefaultInboundAction(type);
            DefaultOutboundAction = policy.get_DefaultOutboundAction(type);
            ExcludedInterfaces = Fw2Text.Join(policy.get_ExcludedInterfaces(type));
        }
        private Fw2Profile(DataRow row)
        {
            ProfileType = (NetFwProfileType2)(Int32)SdConvert.ChangeType(row[0], 0);
            FirewallEnabled = SdConvert.ChangeType(row[1], false);
            BlockAllInboundTraffic = SdConvert.ChangeType(row[2], false);
            NotificationsDisabled = SdConvert.ChangeType(row[3], false);
            UnicastResponsesDisabled = SdConvert.ChangeType(row[4], false);
            DefaultInboundAction = (NetFwAction)(Int32)SdConvert.ChangeType(row[5], 0);
            DefaultOutboundAction = (NetFwAction)(Int32)SdConvert.ChangeType(row[6], 0);
            ExcludedInterfaces = row[7].ToString();
        }
        public NetFwProfileType2 ProfileType { get; private set; }
        public bool FirewallEnabled { get; private set; }
        public bool BlockAllInboundTraffic { get; private set; }
        public bool NotificationsDisabled { get; private set; }
        public bool UnicastResponsesDisabled { get; private set; }
        public NetFwAction DefaultInboundAction { get; private set; }
        public NetFwAction DefaultOutboundAction { get; private set; }
        /// <summary>
        /// Interface GUIDs the profile does not apply to, comma separated.
        /// </summary>
        public string ExcludedInterfaces { get; private set; }
        internal void Store(Db db)
        {
            Sql<Tables.WinFw2Profiles> sql = new Sql<Tables.WinFw2Profiles>(db);
            sql.AddField(Tables.WinFw2Profiles.ProfileTypeI, (int)this.ProfileType);
            sql.AddField(Tables.WinFw2Profiles.ProfileType_LTHD, Language.Append(this.ProfileType));
            sql.AddField(Tables.WinFw2Profiles.FirewallEnabled_LTH, this.FirewallEnabled);
            sql.AddField(Tables.WinFw2Profiles.BlockAllInboundTraffic_LTH, this.BlockAllInboundTraffic);
            sql.AddField(Tables.WinFw2Profiles.NotificationsDisabled_LTH, this.NotificationsDisabled);
            sql.AddField(Tables.WinFw2Profiles.UnicastResponsesDisabled_LTH, this.UnicastResponsesDisabled);
            sql.AddField(Tables.WinFw2Profiles.DefaultInboundActionI, (int)this.DefaultInboundAction);
            sql.AddField(Tables.WinFw2Profiles.DefaultInboundAction_LTHD, Language.Append(this.DefaultInboundAction));
            sql.AddField(Tables.WinFw2Profiles.DefaultOutboundActionI, (int)this.DefaultOutboundAction);
            sql.AddField(Tables.WinFw2Profiles.DefaultOutboundAction_LTHD, Language.Append(this.DefaultOutboundAction));
            sql.AddField(Tables.WinFw2Profiles.ExcludedInterfaces_LTH, this.ExcludedInterfaces);
            sql.Insert(DbException.Throw.Yes);
        }
        internal static List<Fw2Profile> LookupAll(Db db)
        {
            List<Fw2Profile> profiles = new List<Fw2Profile>();
            Sql<Tables.WinFw2Profiles> sql = new Sql<Tables.WinFw2Profiles>(db);
            sql.AddFields(columns);
            DataTable table = sql.ExecuteRows(DbException.Throw.Yes);
            foreach (DataRow row in table.Rows)
            {
                profiles.Add(new Fw2Profile(row));
            }
            return profiles;
        }
        /// <summary>
        /// Order must match the indexes used by the DataRow constructor.
        /// </summary>
        private static Field[] columns = new Field[]
        {
            Tables.WinFw2Profiles.ProfileTypeI,
            Tables.WinFw2Profiles.FirewallEnabled_LTH,
            Tables.WinFw2Profiles.BlockAllInboundTraffic_LTH,
            Tables.WinFw2Profiles.NotificationsDisabled_LTH,
            Tables.WinFw2Profiles.UnicastResponsesDisabled_LTH,
            Tables.WinFw2Profiles.DefaultInboundActionI,
            Tables.WinFw2Profiles.DefaultOutboundActionI,
            Tables.WinFw2Profiles.ExcludedInterfaces_LTH
        };
    }

    /// <summary>
    /// One firewall rule, read either from the live policy or from a WinFw2Rules row. Service
    /// restriction rules are kept apart from the normal rules.
    /// </summary>
    public class Fw2Rule
    {
        internal Fw2Rule(INetFwRule rule, bool isServiceRule)
        {
            IsServiceRule = isServiceRule;
            Name = rule.Name;
            Description = rule.Description;
            ApplicationName = rule.ApplicationName;
            ServiceName = rule.serviceName;
            Protocol = rule.Protocol;
            LocalPorts = rule.LocalPorts;
            RemotePorts = rule.RemotePorts;
            LocalAddresses = rule.LocalAddresses;
            RemoteAddresses = rule.RemoteAddresses;
            IcmpTypesAndCodes = rule.IcmpTypesAndCodes;
            Direction = rule.Direction;
            Interfaces = Fw2Text.Join(rule.Interfaces);
            InterfaceTypes = rule.InterfaceTypes;
            Enabled = rule.Enabled;
            Grouping = rule.Grouping;
            Profiles = (NetFwProfileType2)rule.Profiles;
            EdgeTraversal = rule.EdgeTraversal;
            Action = rule.Action;
        }
        private Fw2Rule(DataRow row)
        {
            IsServiceRule = SdConvert.ChangeType(row[0], false);
            Name = row[1].ToString();
            Description = row[2].ToString();
            ApplicationName = row[3].ToString();
            ServiceName = row[4].ToString();
            Protocol = (Int32)SdConvert.ChangeType(row[5], 0);
            LocalPorts = row[6].ToString();
            RemotePorts = row[7].ToString();
            LocalAddresses = row[8].ToString();
            RemoteAddresses = row[9].ToString();
            IcmpTypesAndCodes = row[10].ToString();
            Direction = (NetFwRuleDirection)(Int32)SdConvert.ChangeType(row[11], 1);
            Interfaces = row[12].ToString();
            InterfaceTypes = row[13].ToString();
            Enabled = SdConvert.ChangeType(row[14], false);
            Grouping = row[15].ToString();
            Profiles = (NetFwProfileType2)(Int32)SdConvert.ChangeType(row[16], 0);
            EdgeTraversal = SdConvert.ChangeType(row[17], false);
            Action = (NetFwAction)(Int32)SdConvert.ChangeType(row[18], 0);
        }
        public bool IsServiceRule { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string ApplicationName { get; private set; }
        public string ServiceName { get; private set; }
        /// <summary>
        /// IP protocol number, e.g. 6 for TCP; 256 for any.
        /// </summary>
        public int Protocol { get; private set; }
        public string LocalPorts { get; private set; }
        public string RemotePorts { get; private set; }
        public string LocalAddresses { get; private set; }
        public string RemoteAddresses { get; private set; }
        public string IcmpTypesAndCodes { get; private set; }
        public NetFwRuleDirection Direction { get; private set; }
        public string Interfaces { get; private set; }
        public string InterfaceTypes { get; private set; }
        public bool Enabled { get; private set; }
        public string Grouping { get; private set; }
        public NetFwProfileType2 Profiles { get; private set; }
        public bool EdgeTraversal { get; private set; }
        public NetFwAction Action { get; private set; }
        internal void Store(Db db)
        {
            Sql<Tables.WinFw2Rules> sql = new Sql<Tables.WinFw2Rules>(db);
            sql.AddField(Tables.WinFw2Rules.ServiceRule_LTH, this.IsServiceRule);
            sql.AddField(Tables.WinFw2Rules.Name_LTH, this.Name);
            sql.AddField(Tables.WinFw2Rules.Description_LTH, this.Description);
            sql.AddField(Tables.WinFw2Rules.ApplicationName_LTH, this.ApplicationName);
            sql.AddField(Tables.WinFw2Rules.ServiceName_LTH, this.ServiceName);
            sql.AddField(Tables.WinFw2Rules.Protocol_LTH, this.Protocol);
            sql.AddField(Tables.WinFw2Rules.LocalPorts_LTH, this.LocalPorts);
            sql.AddField(Tables.WinFw2Rules.RemotePorts_LTH, this.RemotePorts);
            sql.AddField(Tables.WinFw2Rules.LocalAddresses_LTH, this.LocalAddresses);
            sql.AddField(Tables.WinFw2Rules.RemoteAddresses_LTH, this.RemoteAddresses);
            sql.AddField(Tables.WinFw2Rules.IcmpTypesAndCodes_LTH, this.IcmpTypesAndCodes);
            sql.AddField(Tables.WinFw2Rules.DirectionI, (int)this.Direction);
            sql.AddField(Tables.WinFw2Rules.Direction_LTHD, Language.Append(this.Direction));
            sql.AddField(Tables.WinFw2Rules.Interfaces_LTH, this.Interfaces);
            sql.AddField(Tables.WinFw2Rules.InterfaceTypes_LTH, this.InterfaceTypes);
            sql.AddField(Tables.WinFw2Rules.Enabled_LTH, this.Enabled);
            sql.AddField(Tables.WinFw2Rules.Grouping_LTH, this.Grouping);
            sql.AddField(Tables.WinFw2Rules.ProfilesI, (int)this.Profiles);
            sql.AddField(Tables.WinFw2Rules.EdgeTraversal_LTH, this.EdgeTraversal);
            sql.AddField(Tables.WinFw2Rules.ActionI, (int)this.Action);
            sql.AddField(Tables.WinFw2Rules.Action_LTHD, Language.Append(this.Action));
            sql.Insert(DbException.Throw.Yes);
        }
        internal static List<Fw2Rule> LookupNormalRules(Db db)
        {
            return LookupRules(db, false);
        }
        internal static List<Fw2Rule> LookupServiceRules(Db db)
        {
            return LookupRules(db, true);
        }
        private static List<Fw2Rule> LookupRules(Db db, bool serviceRules)
        {
            List<Fw2Rule> rules = new List<Fw2Rule>();
            Sql<Tables.WinFw2Rules> sql = new Sql<Tables.WinFw2Rules>(db);
            sql.AddFields(columns);
            sql.Where.And(Tables.WinFw2Rules.ServiceRule_LTH, SqlWhere.Operator.Equal, serviceRules);
            DataTable table = sql.ExecuteRows(DbException.Throw.Yes);
            foreach (DataRow row in table.Rows)
            {
                rules.Add(new Fw2Rule(row));
            }
            return rules;
        }
        /// <summary>
        /// Order must match the indexes used by the DataRow constructor.
        /// </summary>
        private static Field[] columns = new Field[]
        {
            Tables.WinFw2Rules.ServiceRule_LTH,
            Tables.WinFw2Rules.Name_LTH,
            Tables.WinFw2Rules.Description_LTH,
            Tables.WinFw2Rules.ApplicationName_LTH,
            Tables.WinFw2Rules.ServiceName_LTH,
            Tables.WinFw2Rules.Protocol_LTH,
            Tables.WinFw2Rules.LocalPorts_LTH,
            Tables.WinFw2Rules.RemotePorts_LTH,
            Tables.WinFw2Rules.LocalAddresses_LTH,
            Tables.WinFw2Rules.RemoteAddresses_LTH,
            Tables.WinFw2Rules.IcmpTypesAndCodes_LTH,
            Tables.WinFw2Rules.DirectionI,
            Tables.WinFw2Rules.Interfaces_LTH,
            Tables.WinFw2Rules.InterfaceTypes_LTH,
            Tables.WinFw2Rules.Enabled_LTH,
            Tables.WinFw2Rules.Grouping_LTH,
            Tables.WinFw2Rules.ProfilesI,
            Tables.WinFw2Rules.EdgeTraversal_LTH,
            Tables.WinFw2Rules.ActionI
        };
    }

    /// <summary>
    /// A third-party firewall product registered with Windows Firewall.
    /// </summary>
    public class Fw2Product
    {
        internal Fw2Product(INetFwProduct product)
        {
            DisplayName = product.DisplayName;
            PathToSignedProductExe = product.PathToSignedProductExe;
            RuleCategories = Fw2Text.Join(product.RuleCategories);
        }
        public string DisplayName { get; private set; }
        public string PathToSignedProductExe { get; private set; }
        /// <summary>
        /// The NetFwRuleCategory values the product takes over, comma separated.
        /// </summary>
        public string RuleCategories { get; private set; }
        internal void Store(Db db)
        {
            Sql<Tables.WinFw2Products> sql = new Sql<Tables.WinFw2Products>(db);
            sql.AddField(Tables.WinFw2Products.DisplayName_LTH, this.DisplayName);
            sql.AddField(Tables.WinFw2Products.PathToSignedProductExe_LTH, this.PathToSignedProductExe);
            sql.AddField(Tables.WinFw2Products.RuleCategories_LTH, this.RuleCategories);
            sql.Insert(DbException.Throw.Yes);
        }
    }

    /// <summary>
    /// The firewall API hands lists over as variant arrays; these are stored comma separated.
    /// </summary>
    internal static class Fw2Text
    {
        internal static string Join(object list)
        {
            if (list == null)
                return string.Empty;
            if (list is string)
                return (string)list;
            List<string> items = new List<string>();
            IEnumerable values = list as IEnumerable;
            if (values == null)
                return list.ToString();
            foreach (object value in values)
            {
                if (value != null)
                    items.Add(value.ToString());
            }
            return Utilities.BuildString(items.ToArray(), ',');
        }
    }
}
