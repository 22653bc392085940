using System;
using System.Collections.Generic;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi.WindowsFirewall;
using Alvovio.Diag.Framework.WinApi.WindowsFirewall.V1;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// The Windows Firewall through its older interface. A live instance reads the current
    /// policy; an instance from Lookup reads what Store wrote to the database.
    /// </summary>
    public class WindowsFirewall1
    {
        public WindowsFirewall1()
        {
            m_manager = (INetFwMgr)Activator.CreateInstance(System.Type.GetTypeFromProgID("HNetCfg.FwMgr", true));
            CurrentProfileType = m_manager.CurrentProfileType;
        }
        private WindowsFirewall1(Db db, NetFwProfileType currentProfileType)
        {
            m_db = db;
            CurrentProfileType = currentProfileType;
        }
        public NetFwProfileType CurrentProfileType { get; private set; }
        /// <summary>
        /// The profile in force, or null when the database holds no row for it.
        /// </summary>
        public Fw1Profile GetCurrentProfile()
        {
            if (m_manager != null)
            {
                return new Fw1Profile(m_manager.LocalPolicy.CurrentProfile);
            }
            return Fw1Profile.Lookup(m_db, CurrentProfileType);
        }
        /// <summary>
        /// The domain and standard profiles; a profile that cannot be read is left out.
        /// </summary>
        public List<Fw1Profile> GetProfiles()
        {
            List<Fw1Profile> profiles = new List<Fw1Profile>();
            foreach (NetFwProfileType type in new NetFwProfileType[] { NetFwProfileType.Domain, NetFwProfileType.Standard })
            {
                try
                {
                    Fw1Profile profile = (m_manager != null)
                        ? new Fw1Profile(m_manager.LocalPolicy.GetProfileByType(type))
                        : Fw1Profile.Lookup(m_db, type);
                    if (profile != null)
                    {
                        profiles.Add(profile);
                    }
                }
                catch (Exception)
                { }
            }
            return profiles;
        }
        /// <summary>
        /// The current profile type goes into a database variable; the profiles with their
        /// applications, services and ports go into the WinFw1 tables.
        /// </summary>
        public void Store(Db db)
        {
            DbVar.Set(db, WindowsFirewall2.DbVarName.CurrentProfileType, (int)this.CurrentProfileType, new ObjectName(this));
            foreach (Fw1Profile profile in this.GetProfiles())
            {
                profile.Store(db);
            }
        }
        /// <summary>
        /// The firewall as stored in the database, or null when Store never ran for it.
        /// </summary>
        public static WindowsFirewall1 Lookup(Db db)
        {
            string currentProfileType = DbVar.Get<string>(db, WindowsFirewall2.DbVarName.CurrentProfileType);
            if (string.IsNullOrEmpty(currentProfileType))
            {
                return null;
            }
            return new WindowsFirewall1(db, (NetFwProfileType)SdConvert.ChangeType<int>(currentProfileType, 0));
        }
        private INetFwMgr m_manager;
        private Db m_db;
    }

    /// <summary>
    /// One profile of the older firewall interface with its authorized applications, services and
    /// globally opened ports.
    /// </summary>
    public class Fw1Profile
    {
        internal Fw1Profile(INetFwProfile profile)
        {
            m_profile = profile;
            Type = profile.Type;
            FirewallEnabled = profile.FirewallEnabled;
            ExceptionsNotAllowed = profile.ExceptionsNotAllowed;
            NotificationsDisabled = profile.NotificationsDisabled;
            UnicastResponsesDisabled = profile.UnicastResponsesToMulticastBroadcastDisabled;
        }
        private Fw1Profile(Db db, DataRow row)
        {
            m_db = db;
            Type = (NetFwProfileType)(Int32)SdConvert.ChangeType(row[0], 0);
            FirewallEnabled = SdConvert.ChangeType(row[1], false);
            ExceptionsNotAllowed = SdConvert.ChangeType(row[2], false);
            NotificationsDisabled = SdConvert.ChangeType(row[3], false);
            UnicastResponsesDisabled = SdConvert.ChangeType(row[4], false);
        }
        public NetFwProfileType Type { get; private set; }
        public bool FirewallEnabled { get; private set; }
        public bool ExceptionsNotAllowed { get; private set; }
        public bool NotificationsDisabled { get; private set; }
        public bool UnicastResponsesDisabled { get; private set; }
        public List<Fw1AuthorizedApp> GetAuthorizedApplications()
        {
            if (m_profile == null)
            {
                return Fw1AuthorizedApp.LookupByProfile(m_db, Type);
            }
            List<Fw1AuthorizedApp> apps = new List<Fw1AuthorizedApp>();
            foreach (INetFwAuthorizedApplication app in m_profile.AuthorizedApplications)
            {
                apps.Add(new Fw1AuthorizedApp(app, Type));
            }
            return apps;
        }
        public List<Fw1Service> GetServices()
        {
            if (m_profile == null)
            {
                return Fw1Service.LookupByProfile(m_db, Type);
            }
            List<Fw1Service> services = new List<Fw1Service>();
            foreach (INetFwService service in m_profile.Services)
            {
                services.Add(new Fw1Service(service, Type));
            }
            return services;
        }
        /// <summary>
        /// Ports opened for the profile itself, not those of its services.
        /// </summary>
        public List<Fw1OpenPort> GetGloballyOpenPorts()
        {
            if (m_profile == null)
            {
                return Fw1OpenPort.LookupByProfile(m_db, Type);
            }
            List<Fw1OpenPort> ports = new List<Fw1OpenPort>();
            foreach (INetFwOpenPort port in m_profile.GloballyOpenPorts)
            {
                ports.Add(new Fw1OpenPort(port, Type));
            }
            return ports;
        }
        internal void Store(Db db)
        {
            Sql<Tables.WinFw1Profiles> sql = new Sql<Tables.WinFw1Profiles>(db);
            sql.AddField(Tables.WinFw1Profiles.ProfileI, (int)this.Type);
            sql.AddField(Tables.WinFw1Profiles.Profile_LTHD, Language.Append(this.Type));
            sql.AddField(Tables.WinFw1Profiles.FirewallEnabled_LTH, this.FirewallEnabled);
            sql.AddField(Tables.WinFw1Profiles.ExceptionsNotAllowed_LTH, this.ExceptionsNotAllowed);
            sql.AddField(Tables.WinFw1Profiles.NotificationsDisabled_LTH, this.NotificationsDisabled);
            sql.AddField(Tables.WinFw1Profiles.UnicastResponsesDisabled_LTH, this.UnicastResponsesDisabled);
            sql.Insert(DbException.Throw.Yes);
            foreach (Fw1AuthorizedApp app in this.GetAuthorizedApplications())
            {
                app.Store(db);
            }
            // A service stores its own ports after its row.
            foreach (Fw1Service service in this.GetServices())
            {
                service.Store(db);
            }
            foreach (Fw1OpenPort port in this.GetGloballyOpenPorts())
            {
                port.Store(db);
            }
        }
        /// <summary>
        /// The stored profile of the given type, or null when there is none.
        /// </summary>
        internal static Fw1Profile Lookup(Db db, NetFwProfileType type)
        {
            Sql<Tables.WinFw1Profiles> sql = new Sql<Tables.WinFw1Profiles>(db);
            sql.AddFields(columns);
            sql.Where.And(Tables.WinFw1Profiles.ProfileI, SqlWhere.Operator.Equal, (Int32)type);
            DataTable table = sql.ExecuteRows(DbException.Throw.Yes);
            if (table.Rows.Count == 0)
            {
                return null;
            }
            return new Fw1Profile(db, table.Rows[0]);
        }
        /// <summary>
        /// Order must match the indexes used by the DataRow constructor.
        /// </summary>
        private static Field[] columns = new Field[]
        {
            Tables.WinFw1Profiles.ProfileI,
            Tables.WinFw1Profiles.FirewallEnabled_LTH,
            Tables.WinFw1Profiles.ExceptionsNotAllowed_LTH,
            Tables.WinFw1Profiles.NotificationsDisabled_LTH,
            Tables.WinFw1Profiles.UnicastResponsesDisabled_LTH
        };
        private INetFwProfile m_profile;
        private Db m_db;
    }
}
