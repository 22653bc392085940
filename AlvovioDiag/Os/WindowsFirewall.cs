/*
 * Snapshots Windows Firewall configuration into a database and rebuilds the same objects from it
 * later, covering both the older per-profile model (authorized applications, services and their
 * open ports) and the newer policy model (profiles, rules, service-restriction rules and
 * registered firewall products). Each class has two constructors: one copies values from a live
 * firewall COM interface, and a private one reads a DataRow whose column order must match that
 * class's static columns array. Store methods insert one row per object, and the static Lookup
 * methods query by profile and rebuild the objects from the rows. Services and open ports are
 * linked by a 64-bit UID computed from the service's values, which open-port rows carry as their
 * service id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.CommandTasks;
using Alvovio.Diag.Framework.WinApi.WindowsFirewall;
using Alvovio.Diag.Framework.WinApi.WindowsFirewall.V1;
using Alvovio.Diag.Framework.WinApi.WindowsFirewall.V2;

namespace Alvovio.Diag.Os
{
    public class Fw1AuthorizedApp
    {
        /// <summary>
        /// Never read from the live object; it is supplied by whoever enumerates the profile, and
        /// it is the key Store writes and LookupByProfile filters on.
        /// </summary>
        private NetFwProfileType ProfileType { get; set; }
        /// <summary>
        /// FileUID starts at 0 for a live application and is only filled in by Store, once the
        /// executable has been collected.
        /// </summary>
        internal Fw1AuthorizedApp(INetFwAuthorizedApplication app, NetFwProfileType type)
        {
            ProfileType = type;
            IpVersion = app.IpVersion;
            Name = app.Name;
            ProcessImageFileName = app.ProcessImageFileName;
            FileUID = 0;
            RemoteAddresses = Utilities.Split(app.RemoteAddresses, ';');
            Scope = app.Scope;
            Enabled = app.Enabled;
        }
        /// <summary>
        /// Indices follow the columns array: 0 profile, 1 IP version, 2 name, 3 path, 4 file UID, 5
        /// remote addresses, 6 scope number, 7 enabled. The ninth column, the scope text, is
        /// selected but not read. The second argument of each ChangeType call is the value it falls
        /// back to.
        /// </summary>
        private Fw1AuthorizedApp(DataRow row)
        {
            ProfileType = (NetFwProfileType)(Int32)SdConvert.ChangeType(row[0], 0);
            IpVersion = (NetFwIpVersion)(Int32)SdConvert.ChangeType(row[1], 2);
            Name = row[2].ToString();
            ProcessImageFileName = row[3].ToString();
            FileUID = SdConvert.ChangeType(row[4], 0L);
            RemoteAddresses = Utilities.Split(row[5].ToString(), ';');
            Scope = (NetFwScope)(Int32)SdConvert.ChangeType(row[6], 0);
            Enabled = SdConvert.ChangeType(row[7], false);
        }
        public bool Enabled { get; private set; }
        public NetFwIpVersion IpVersion { get; private set; }
        public string Name { get; private set; }
        public string ProcessImageFileName { get; private set; }
        public string[] RemoteAddresses { get; private set; }
        public NetFwScope Scope { get; private set; }
        public long FileUID { get; private set; }
        /// <summary>
        /// Stores the scope both as its integer value and as the enum's name text, and joins the
        /// remote addresses back with ';', the same separator the constructors split on.
        /// </summary>
        internal void Store(Db db)
        {
            Sql<Tables.WinFw1AuthorizedApps> sql = new Sql<Tables.WinFw1AuthorizedApps>(db);
            sql.AddField(Tables.WinFw1AuthorizedApps.Profile_LTHD, (int)this.ProfileType);
            sql.AddField(Tables.WinFw1AuthorizedApps.Name_LTH, this.Name);
            sql.AddField(Tables.WinFw1AuthorizedApps.Path_LTH, this.ProcessImageFileName);
            // Store overwrites FileUID, so the value kept on the object after storing is the one
            // returned by CollectFile, not the 0 set by the live constructor.
            this.FileUID = Utilities.CollectFile(db, this.ProcessImageFileName);
            sql.AddField(Tables.WinFw1AuthorizedApps.FileUID_LTH, this.FileUID);
            sql.AddField(Tables.WinFw1AuthorizedApps.IpVersion_LTHD, (int)this.IpVersion);
            sql.AddField(Tables.WinFw1AuthorizedApps.ScopeI_LTHD, (int)this.Scope);
            sql.AddField(Tables.WinFw1AuthorizedApps.Scope_LTH, this.Scope.ToString());
            sql.AddField(Tables.WinFw1AuthorizedApps.RemoteAddresses_LTH, Utilities.BuildString(this.RemoteAddresses, ';'));
            sql.AddField(Tables.WinFw1AuthorizedApps.Enabled_LTHD, this.Enabled);
            sql.Insert(DbException.Throw.Yes);
        }
        /// <summary>
        /// Returns an empty list when no rows match the profile; a failing query throws because
        /// Throw.Yes is passed.
        /// </summary>
        internal static List<Fw1AuthorizedApp> LookupByProfile(Db db, NetFwProfileType profile)
        {
            List<Fw1AuthorizedApp> apps = new List<Fw1AuthorizedApp>();
            Sql<Tables.WinFw1AuthorizedApps> sql = new Sql<Tables.WinFw1AuthorizedApps>(db);
            sql.AddFields(columns);
            sql.Where.And(Tables.WinFw1AuthorizedApps.Profile_LTHD, SqlWhere.Operator.Equals, (Int32)profile);
            DataTable table = sql.ExecuteRows(DbException.Throw.Yes);
            foreach (DataRow row in table.Rows)
            {
                apps.Add(new Fw1AuthorizedApp(row));
            }
            return apps;
        }
        /// <summary>
        /// Order matters: the DataRow constructor reads these by position, so adding or reordering
        /// fields here needs the same change there.
        /// </summary>
        private static Field[] columns = new Field[]
        {
            Tables.WinFw1AuthorizedApps.Profile_LTHD,
            Tables.WinFw1AuthorizedApps.IpVersion_LTHD,
            Tables.WinFw1AuthorizedApps.Name_LTH,
            Tables.WinFw1AuthorizedApps.Path_LTH,
            Tables.WinFw1AuthorizedApps.FileUID_LTH,
            Tables.WinFw1AuthorizedApps.RemoteAddresses_LTH,
            Tables.WinFw1AuthorizedApps.ScopeI_LTHD,
            Tables.WinFw1AuthorizedApps.Enabled_LTHD,
            Tables.WinFw1AuthorizedApps.Scope_LTH
        };
    }

    /// <summary>
    /// Wraps one firewall service for one profile; its globally open ports are loaded lazily and
    /// cached in m_ports.
    /// </summary>
    public class Fw1Service
    {
        private List<Fw1OpenPort> m_ports;
        /// <summary>
        /// Computed once and cached in m_uid, where 0 means not yet computed. The low 32 bits hold
        /// the hash of Name, and the high 32 bits hold the hash of a string built from the other
        /// values. The cast to UInt32 stops sign extension: for s1 = -1, a plain long cast would
        /// give all 64 bits set and wipe out s2, while the UInt32 cast gives 0x00000000FFFFFFFF.
        /// </summary>
        private long UID
        {
            get
            {
                if (m_uid == 0)
                {
                    Int32 s1 = Name.GetHashCode();
                    String str = Customized.ToString() + Enabled.ToString() + IpVersion.ToString() + "|" + Utilities.BuildString(RemoteAddresses, ';') + "|" + Scope.ToString() + Type.ToString();
                    Int32 s2 = str.GetHashCode();
                    m_uid = ((long)s2 << 32) | (UInt32)s1;
                }
                return m_uid;
            }
        }
        /// <summary>
        /// A service rebuilt from the database takes its stored UID from row[8], so the getter
        /// returns that value instead of hashing again unless it was stored as 0.
        /// </summary>
        private long m_uid;
        private NetFwProfileType ProfileType { get; set; }
        /// <summary>
        /// Exactly one of m_service and m_db is set, depending on the constructor; FillOpenPorts
        /// uses this to choose between the live object and the database.
        /// </summary>
        private INetFwService m_service;
        private Db m_db;
        internal Fw1Service(INetFwService service, NetFwProfileType profile_type)
        {
            m_service = service;
            ProfileType = profile_type;
            Customized = service.Customized;
            Enabled = service.Enabled;
            IpVersion = service.IpVersion;
            Name = service.Name;
            RemoteAddresses = Utilities.Split(service.RemoteAddresses, ';');
            Scope = service.Scope;
            Type = service.Type;
        }
        /// <summary>
        /// Indices follow the columns array: 0 profile, 1 customized, 2 enabled, 3 IP version, 4
        /// name, 5 remote addresses, 6 scope number, 7 type, 8 UID. The scope text in the tenth
        /// column is not read.
        /// </summary>
        private Fw1Service(Db db, DataRow row)
        {
            m_db = db;
            ProfileType = (NetFwProfileType)(Int32)SdConvert.ChangeType(row[0], 0);
            Customized = SdConvert.ChangeType(row[1], false);
            Enabled = SdConvert.ChangeType(row[2], false);
            IpVersion = (NetFwIpVersion)(Int32)SdConvert.ChangeType(row[3], 2);
            Name = row[4].ToString();
            RemoteAddresses = Utilities.Split(row[5].ToString(), ';');
            Scope = (NetFwScope)(Int32)SdConvert.ChangeType(row[6], 0);
            Type = (NetFwServiceType)(Int32)SdConvert.ChangeType(row[7], 3);
            m_uid = SdConvert.ChangeType(row[8], 0L);
        }
        /// <summary>
        /// The list is filled on first call and the same instance is returned afterwards, so
        /// changes made to it by a caller persist.
        /// </summary>
        public List<Fw1OpenPort> GetOpenPorts()
        {
            if (m_ports == null)
            {
                FillOpenPorts();
            }
            return m_ports;
        }
        /// <summary>
        /// Live ports are tagged with this service's UID, and database ports are fetched by profile
        /// and that same UID, which keeps the two paths consistent with each other.
        /// </summary>
        private void FillOpenPorts()
        {
            m_ports = new List<Fw1OpenPort>();
            if (m_service != null)
            {
                foreach (INetFwOpenPort port in m_service.GloballyOpenPorts)
                {
                    m_ports.Add(new Fw1OpenPort(port, ProfileType, UID));
                }
            }
            else
            {
                m_ports = Fw1OpenPort.LookupByService(m_db, ProfileType, UID);
            }
        }
        public bool Customized { get; private set; }
        public bool Enabled { get; private set; }
        public NetFwIpVersion IpVersion { get; private set; }
        public string Name { get; private set; }
        public string[] RemoteAddresses { get; private set; }
        public NetFwScope Scope { get; private set; }
        public NetFwServiceType Type { get; private set; }
        /// <summary>
        /// The service row is inserted before its ports. Calling GetOpenPorts here means a live
        /// service enumerates its ports now if no one has asked for them yet.
        /// </summary>
        internal void Store(Db db)
        {
            Sql<Tables.WinFw1Services> sql = new Sql<Tables.WinFw1Services>(db);
            sql.AddField(Tables.WinFw1Services.Profile_LTHD, (int)this.ProfileType);
            sql.AddField(Tables.WinFw1Services.Name_LTH, this.Name);
            sql.AddField(Tables.WinFw1Services.UID_LTH, this.UID);
            sql.AddField(Tables.WinFw1Services.IpVersion_LTHD, (int)this.IpVersion);
            sql.AddField(Tables.WinFw1Services.ScopeI_LTHD, (int)this.Scope);
            sql.AddField(Tables.WinFw1Services.Scope_LTH, this.Scope.ToString());
            sql.AddField(Tables.WinFw1Services.RemoteAddresses_LTH, Utilities.BuildString(this.RemoteAddresses, ';'));
            sql.AddField(Tables.WinFw1Services.Enabled_LTHD, this.Enabled);
            sql.AddField(Tables.WinFw1Services.Customized_LTHD, this.Customized);
            sql.AddField(Tables.WinFw1Services.Type_LTHD, (Int32)this.Type);
            sql.Insert(DbException.Throw.Yes);
            List<Fw1OpenPort> ports = this.GetOpenPorts();
            foreach (Fw1OpenPort port in ports)
            {
                port.Store(db);
            }
        }
        /// <summary>
        /// Each rebuilt service keeps the Db reference so that its open ports can be fetched lazily
        /// later.
        /// </summary>
        internal static List<Fw1Service> LookupByProfile(Db db, NetFwProfileType profile)
        {
            List<Fw1Service> services = new List<Fw1Service>();
            Sql<Tables.WinFw1Services> sql = new Sql<Tables.WinFw1Services>(db);
            sql.AddFields(columns);
            sql.Where.And(Tables.WinFw1Services.Profile_LTHD, SqlWhere.Operator.Equals, (Int32)profile);
            DataTable table = sql.ExecuteRows(DbException.Throw.Yes);
            foreach (DataRow row in table.Rows)
            {
                services.Add(new Fw1Service(db, row));
            }
            return services;
        }
        /// <summary>
        /// The UID field must stay at position 8, since the DataRow constructor reads the stored
        /// UID from row[8].
        /// </summary>
        private static Field[] columns = new Field[]
        {
            Tables.WinFw1Services.Profile_LTHD,
            Tables.WinFw1Services.Customized_LTHD,
            Tables.WinFw1Services.Enabled_LTHD,
            Tables.WinFw1Services.IpVersion_LTHD,
            Tables.WinFw1Services.Name_LTH,
            Tables.WinFw1Services.RemoteAddresses_LTH,
            Tables.WinFw1Services.ScopeI_LTHD,
            Tables.WinFw1Services.Type_LTHD,
            Tables.WinFw1Services.UID_LTH,
            Tables.WinFw1Services.Scope_LTH
        };
    }

    /// <summary>
    /// One open port in a profile. A ServiceUID of 0 marks a globally open port that belongs to no
    /// service, and the UID of a Fw1Service marks one of that service's ports.
    /// </summary>
    public class Fw1OpenPort
    {
        private NetFwProfileType ProfileType { get; set; }
        private long ServiceUID { get; set; }
        internal Fw1OpenPort(INetFwOpenPort port, NetFwProfileType profile_type, long service_uid = 0)
        {
            ProfileType = profile_type;
            ServiceUID = service_uid;
            BuiltIn = port.BuiltIn;
            Enabled = port.Enabled;
            IpVersion = port.IpVersion;
            Name = port.Name;
            Port = port.Port;
            Protocol = port.Protocol;
            // Unlike applications and services, port remote addresses are split and joined on ','
            // instead of ';'.
            RemoteAddresses = Utilities.Split(port.RemoteAddresses, ',');
            Scope = port.Scope;
        }
        /// <summary>
        /// Indices follow the columns array: 0 profile, 1 service id, 2 built-in, 3 enabled, 4 IP
        /// version, 5 name, 6 port, 7 protocol, 8 remote addresses, 9 scope number. The last
        /// column, the scope text, is not read.
        /// </summary>
        private Fw1OpenPort(DataRow row)
        {
            ProfileType = (NetFwProfileType)(Int32)SdConvert.ChangeType(row[0], 0);
            ServiceUID = SdConvert.ChangeType(row[1], 0L);
            BuiltIn = SdConvert.ChangeType(row[2], false);
            Enabled = SdConvert.ChangeType(row[3], false);
            IpVersion = (NetFwIpVersion)(Int32)SdConvert.ChangeType(row[4], 2);
            Name = row[5].ToString();
            Port = (Int32)SdConvert.ChangeType(row[6], 0);
            Protocol = (NetFwIpProtocol)(Int32)SdConvert.ChangeType(row[7], 0);
            RemoteAddresses = Utilities.Split(row[8].ToString(), ',');
            Scope = (NetFwScope)(Int32)SdConvert.ChangeType(row[9], 0);
        }
        public Boolean BuiltIn { get; private set; }
        public Boolean Enabled { get; private set; }
        public NetFwIpVersion IpVersion { get; private set; }
        public String Name { get; private set; }
        public Int32 Port { get; private set; }
        public NetFwIpProtocol Protocol { get; private set; }
        public String[] RemoteAddresses { get; private set; }
        public NetFwScope Scope { get; private set; }
        /// <summary>
        /// Several enums are written twice: as an integer column, which is what lookups filter and
        /// read back, and as a text column built by Language.Append.
        /// </summary>
        internal void Store(Db db)
        {
            Sql<Tables.WinFw1OpenPortsTbl> sql = new Sql<Tables.WinFw1OpenPortsTbl>(db);
            sql.AddField(Tables.WinFw1OpenPortsTbl.ProfileI, (int)this.ProfileType);
            sql.AddField(Tables.WinFw1OpenPortsTbl.Profile_LTHD, Language.Append(this.ProfileType));
            sql.AddField(Tables.WinFw1OpenPortsTbl.ServiceId, this.ServiceUID);
            sql.AddField(Tables.WinFw1OpenPortsTbl.Name_LTH, this.Name);
            sql.AddField(Tables.WinFw1OpenPortsTbl.IpVersionI, (int)this.IpVersion);
            sql.AddField(Tables.WinFw1OpenPortsTbl.IpVersion_LTHD, Language.Append(this.IpVersion));
            sql.AddField(Tables.WinFw1OpenPortsTbl.ScopeI, (int)this.Scope);
            sql.AddField(Tables.WinFw1OpenPortsTbl.Scope_LTHD, Language.Append(this.Scope));
            sql.AddField(Tables.WinFw1OpenPortsTbl.RemoteAddresses_LTH, Utilities.BuildString(this.RemoteAddresses, ','));
            sql.AddField(Tables.WinFw1OpenPortsTbl.ProtocolI, (int)this.Protocol);
            sql.AddField(Tables.WinFw1OpenPortsTbl.Protocol_LTHD, Language.Append(this.Protocol));
            sql.AddField(Tables.WinFw1OpenPortsTbl.Port, this.Port);
            sql.AddField(Tables.WinFw1OpenPortsTbl.Enabled, this.Enabled);
            sql.AddField(Tables.WinFw1OpenPortsTbl.BuiltIn, this.BuiltIn);
            sql.Insert(DbException.Throw.Yes);
        }
        /// <summary>
        /// Uses service id 0, so only ports not attached to any service are returned.
        /// </summary>
        internal static List<Fw1OpenPort> LookupByProfile(Db db, NetFwProfileType profile)
        {
            return LookupByService(db, profile, 0);
        }
        private static Field[] columns = new Field[]
		{
			Tables.WinFw1OpenPortsTbl.ProfileI,
			Tables.WinFw1OpenPortsTbl.ServiceId,
			Tables.WinFw1OpenPortsTbl.BuiltIn,
			Tables.WinFw1OpenPortsTbl.Enabled,
			Tables.WinFw1OpenPortsTbl.IpVersionI,
			Tables.WinFw1OpenPortsTbl.Name_LTH,
			Tables.WinFw1OpenPortsTbl.Port,
			Tables.WinFw1OpenPortsTbl.ProtocolI,
			Tables.WinFw1OpenPortsTbl.RemoteAddresses_LTH,
			Tables.WinFw1OpenPortsTbl.ScopeI,
			Tables.WinFw1OpenPortsTbl.Scope_LTHD,
		};
        /// <summary>
        /// Both conditions are ANDed, so the result contains only ports for this profile and this
        /// exact service UID; an unmatched UID gives an empty list.
        /// </summary>
        internal static List<Fw1OpenPort> LookupByService(Db db, NetFwProfileType profile, long service_uid)
        {
            List<Fw1OpenPort> ports = new List<Fw1OpenPort>();
            Sql<Tables.WinFw1OpenPortsTbl> sql = new Sql<Tables.WinFw1OpenPortsTbl>(db);
            sql.AddFields(columns);
            sql.Where.And(Tables.WinFw1OpenPortsTbl.ProfileI, SqlWhere.Operator.Equals, (Int32)profile);
            sql.Where.And(Tables.WinFw1OpenPortsTbl.ServiceId, SqlWhere.Operator.Equals, service_uid);
            DataTable table = sql.ExecuteRows(DbException.Throw.Yes);
            foreach (DataRow row in table.Rows)
            {
                ports.Add(new Fw1OpenPort(row));
            }
            return ports;
        }
        /// <summary>
        /// Output form: an optional '*' for built-in, the name, " (Disabled)" when off, then
        /// version:port/protocol, the remote addresses joined with '`' inside braces, and the
        /// scope.
        /// </summary>
        public override string ToString()
        {
            return (BuiltIn ? "*" : "") + Name + (Enabled ? "" : " (Disabled)") + ": " + IpVersion.ToString() + ":" + Port + "/" + Protocol + " from {" + Utilities.BuildString(RemoteAddresses, '`') + "} (Scope = " + Scope + ")";
        }
    }

    /// <summary>
    /// Wraps the newer firewall policy. The public constructor reads the live policy, and the
    /// private one reads the two stored variables from the database, leaving m_policy null.
    /// </summary>
    public class WindowsFirewall2
    {
		public WindowsFirewall2()
        {
            m_policy = WindowsFirewallWithAdvancedSecurity.GetInstance();
            CurrentProfileTypes = m_policy.CurrentProfileTypes;
            LocalPolicyModifyState = m_policy.LocalPolicyModifyState;
        }
        /// <summary>
        /// Only the two policy-wide values are read here; profiles and rules are loaded lazily by
        /// the getters, which see that m_policy is null and query m_db.
        /// </summary>
        private WindowsFirewall2(Db db)
        {
            m_db = db;
            CurrentProfileTypes = (NetFwProfileType2)DbVar.Get<int>(db, DbVarName.CurrentProfileTypes);
            LocalPolicyModifyState = (NetFwModifyState)DbVar.Get<int>(db, DbVarName.LocalPolicyModifyState);
        }
        public NetFwProfileType2 CurrentProfileTypes { get; private set; }
        public NetFwModifyState LocalPolicyModifyState { get; private set; }
        /// <summary>
        /// Always enumerates the products registered on the running system, whether this instance
        /// came from the live policy or from the database.
        /// </summary>
        public static List<Fw2Product> Get3rdPartyFwProducts()
        {
            List<Fw2Product> products = new List<Fw2Product>();
            foreach (INetFwProduct product in WindowsFirewallWithAdvancedSecurity.GetProducts())
            {
                products.Add(new Fw2Product(product));
            }
            return products;
        }
        private List<Fw2Profile> m_profiles = null;
        /// <summary>
        /// The result is cached after the first call. From the live policy only the Domain, Private
        /// and Public profiles are tried, in that order; each one that fails is left out.
        /// </summary>
        public List<Fw2Profile> GetProfiles()
        {
            if (m_profiles == null)
            {
                m_profiles = new List<Fw2Profile>();
                if (m_policy != null)
                {
                    AddProfile(NetFwProfileType2.Domain);
                    AddProfile(NetFwProfileType2.Private);
                    AddProfile(NetFwProfileType2.Public);
                }
                else
                {
                    m_profiles = Fw2Profile.LookupAll(m_db);
                }
            }
            return m_profiles;
        }
        /// <summary>
        /// Any exception while reading a profile is swallowed, so a profile that cannot be read is
        /// left out instead of aborting the others. A profile is also left out when the type it
        /// reports differs from the one requested.
        /// </summary>
        private void AddProfile(NetFwProfileType2 type)
        {
            try
            {
                Fw2Profile profile = new Fw2Profile(m_policy, type);
                if (profile.ProfileType == type)
                {
                    m_profiles.Add(profile);
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Calls GetProfiles first so that m_profiles is filled. A profile counts as current when
        /// all its type bits are set in CurrentProfileTypes: with Domain|Private current, the
        /// Private profile gives (Private &amp; (Domain|Private)) == Private and is kept, while
        /// Public gives 0 and is skipped.
        /// </summary>
        public List<Fw2Profile> GetCurrentProfiles()
        {
            GetProfiles();
            List<Fw2Profile> default_profiles = new List<Fw2Profile>();
            foreach (Fw2Profile profile in m_profiles)
            {
                if ((profile.ProfileType & CurrentProfileTypes) == profile.ProfileType)
                {
                    default_profiles.Add(profile);
                }
            }
            return default_profiles;
        }
        private List<Fw2Rule> m_rules = null;
        /// <summary>
        /// Normal rules are flagged false here and service-restriction rules true in
        /// GetServiceRestrictionRules, and the database path uses the matching LookupNormalRules
        /// and LookupServiceRules.
        /// </summary>
        public List<Fw2Rule> GetRules()
        {
            if (m_rules == null)
            {
                m_rules = new List<Fw2Rule>();
                if (m_policy != null)
                {
                    foreach (INetFwRule rule in m_policy.Rules)
                    {
                        m_rules.Add(new Fw2Rule(rule, false));
                    }
                }
                else
                {
                    m_rules = Fw2Rule.LookupNormalRules(m_db);
                }
            }
            return m_rules;
        }
        private List<Fw2Rule> m_service_rules = null;
        public List<Fw2Rule> GetServiceRestrictionRules()
        {
            if (m_service_rules == null)
            {
                m_service_rules = new List<Fw2Rule>();
                if (m_policy != null)
                {
                    foreach (INetFwRule rule in m_policy.ServiceRestriction.Rules)
                    {
                        m_service_rules.Add(new Fw2Rule(rule, true));
                    }
                }
                else
                {
                    m_service_rules = Fw2Rule.LookupServiceRules(m_db);
                }
            }
            return m_service_rules;
        }
        private INetFwPolicy2 m_policy;
        private Db m_db;
        /// <summary>
        /// Writes the two policy-wide values as database variables tagged with this object's name,
        /// then profiles, products, normal rules and service-restriction rules, each through its
        /// own Store.
        /// </summary>
        public void Store(Db db)
        {
            ObjectName oName = new ObjectName(this);
            DbVar.Set(db, DbVarName.CurrentProfileTypes, (int)this.CurrentProfileTypes, oName);
            DbVar.Set(db, DbVarName.LocalPolicyModifyState, (int)this.LocalPolicyModifyState, oName);
            List<Fw2Profile> profiles = this.GetProfiles();
            foreach (Fw2Profile profile in profiles)
            {
                profile.Store(db);
            }
            List<Fw2Product> products = WindowsFirewall2.Get3rdPartyFwProducts();
            foreach (Fw2Product product in products)
            {
                product.Store(db);
            }
            List<Fw2Rule> rules = this.GetRules();
            foreach (Fw2Rule rule in rules)
            {
                rule.Store(db);
            }
            rules = this.GetServiceRestrictionRules();
            foreach (Fw2Rule rule in rules)
            {
                rule.Store(db);
            }
        }
        /// <summary>
        /// Ignores the instance it is called on and builds a new object from the database; its
        /// profiles and rules are read from db only when first requested.
        /// </summary>
        public WindowsFirewall2 Lookup(Db db)
        {
            return new WindowsFirewall2(db);
        }
        /// <summary>
        /// Keys under which the policy-wide values are kept in the database variable store; Store
        /// and the database constructor must use the same key for each value.
        /// </summary>
        internal class DbVarName
        {
			public const string CurrentProfileType = "CurrentProfileType.WinFw";
			public const string CurrentProfileTypes = "CurrentProfileTypes.WinFw";
			public const string LocalPolicyModifyState = "ModifyState.WinFw";
        }
    }
}
