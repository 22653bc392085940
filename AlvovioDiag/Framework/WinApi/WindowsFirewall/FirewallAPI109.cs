/*
 * COM interop types for the Windows Firewall: shared enums, the older V1 interfaces and the newer
 * V2 interfaces. V1 calls start at INetFwMgr, whose LocalPolicy yields an INetFwPolicy and its
 * profiles, with services, open ports and authorized applications held in collections. V2 calls
 * start at INetFwPolicy2, which holds per-profile settings, the rule collection and service
 * restrictions. Collections derive from IEnumerable so callers can walk them with foreach, and
 * look entries up by name, image path, port and protocol, service type or index depending on the
 * interface.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.WinApi.WindowsFirewall
{
    /// <summary>
    /// Flag values are distinct bits, so profiles combine with bitwise OR; for example Domain |
    /// Public is 1 | 4 = 5.
    /// </summary>
    [Flags]
    public enum NetFwProfileType2
    {
        Domain = 1,
        Private = 2,
        Public = 4,
        /// <summary>
        /// 2147483647 is int.MaxValue, every bit below the sign bit set, so All contains Domain,
        /// Private and Public.
        /// </summary>
        All = 2147483647
    }

    public enum NetFwRuleCategory
    {
        Boot = 0,
        Stealth = 1,
        Firewall = 2,
        ConnSec = 3
    }

    /// <summary>
    /// Accepted and returned by the default inbound and outbound action members of INetFwPolicy2.
    /// </summary>
    public enum NetFwAction
    {
        Block = 0,
        Allow = 1,
    }

    /// <summary>
    /// Returned by INetFwPolicy2.LocalPolicyModifyState; Ok is the zero value.
    /// </summary>
    public enum NetFwModifyState
    {
        Ok = 0,
        GPOverride = 1,
        InboundBlocked = 2,
    }

    public enum NetFwEdgeTraversalType
    {
        Deny = 0,
        Allow = 1,
        DeferToApp = 2,
        DeferToUser = 3,
    }

    public enum NetFwPolicyType
    {
        Group = 0,
        Local = 1,
        Effective = 2,
    }

    namespace V1
    {
        /// <summary>
        /// Entry point of the V1 API; bound through IDispatch, so calls resolve by member name at
        /// run time rather than by vtable slot.
        /// </summary>
        [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwMgr
        {
            INetFwPolicy LocalPolicy { get; }
            /// <summary>
            /// Reports the V1 profile as a single NetFwProfileType, unlike V2 where
            /// CurrentProfileTypes is a flag set.
            /// </summary>
            NetFwProfileType CurrentProfileType { get; }
            void RestoreDefaults();
            /// <summary>
            /// Answers come back through the two out parameters instead of a return value; both
            /// string arguments are marshalled as BSTRs.
            /// </summary>
            void IsPortAllowed([In, MarshalAs(UnmanagedType.BStr)] string imageFileName, [In] NetFwIpVersion ipVersion, int portNumber, [In, MarshalAs(UnmanagedType.BStr)] string localAddress, [In] NetFwIpProtocol ipProtocol, out bool allowed, out bool restricted);
            /// <summary>
            /// Same out-parameter pattern as IsPortAllowed, keyed by IP version, local address and
            /// the ICMP type byte.
            /// </summary>
            void IsIcmpTypeAllowed([In] NetFwIpVersion ipVersion, [In, MarshalAs(UnmanagedType.BStr)] string localAddress, [In] byte type, out bool allowed, out bool restricted);
        }

        [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwPolicy
        {
            INetFwProfile CurrentProfile { get; }
            INetFwProfile GetProfileByType(NetFwProfileType profileType);
        }

        /* Authorized Applications Collection */
        [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwAuthorizedApplication
        {
            string Name { get; set; }
            string ProcessImageFileName { get; set; }
            NetFwIpVersion IpVersion { get; set; }
            NetFwScope Scope { get; set; }
            string RemoteAddresses { get; set; }
            bool Enabled { get; set; }
        }

        [Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwAuthorizedApplications : IEnumerable
        {
            int Count { get; }
            void Add(INetFwAuthorizedApplication app);
            void Remove([In, MarshalAs(UnmanagedType.BStr)] string ImageFileName);
            /// <summary>
            /// Looks an entry up by image file name, the same key Remove takes.
            /// </summary>
            INetFwAuthorizedApplication this[[MarshalAs(UnmanagedType.BStr), In] string ImageFileName] { get; }
            new IEnumerator GetEnumerator();
        }

        /* Services Collection */
        [Guid("79649BB4-903E-421B-94C9-79848E79F6EE"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwServices : IEnumerable
        {
            int Count { get; }
            /// <summary>
            /// Indexed by NetFwServiceType rather than by position.
            /// </summary>
            INetFwService this[NetFwServiceType type] { get; }
            new IEnumerator GetEnumerator();
        }

        [Guid("79FD57C8-908E-4A36-9888-D5B3F0A444CF"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwService
        {
            string Name { get; }
            NetFwServiceType Type { get; }
            bool Customized { get; }
            NetFwIpVersion IpVersion { get; set; }
            NetFwScope Scope { get; set; }
            string RemoteAddresses { get; set; }
            bool Enabled { get; set; }
            /// <summary>
            /// Each service carries its own INetFwOpenPorts collection.
            /// </summary>
            INetFwOpenPorts GloballyOpenPorts { get; }
        }

        [Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwOpenPorts : IEnumerable
        {
            int Count { get; }
            void Add(INetFwOpenPort port);
            /// <summary>
            /// A port entry is identified by number and protocol together, so Remove and the Item
            /// method both take the pair.
            /// </summary>
            void Remove(int portNumber, NetFwIpProtocol protocol);
            INetFwOpenPort Item(int portNumber, NetFwIpProtocol protocol);
            new IEnumerator GetEnumerator();
        }

        [Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwOpenPort
        {
            string Name { get; set; }
            NetFwIpVersion IpVersion { get; set; }
            NetFwIpProtocol Protocol { get; set; }
            int Port { get; set; }
            NetFwScope Scope { get; set; }
            string RemoteAddresses { get; set; }
            bool Enabled { get; set; }
            bool BuiltIn { get; }
        }

        /// <summary>
        /// Holds the same four scope and enable settings as INetFwService, without name or port
        /// data.
        /// </summary>
        [Guid("D4BECDDF-6F73-4A83-B832-9C66874CD20E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwRemoteAdminSettings
        {
            NetFwIpVersion IpVersion { get; set; }
            NetFwScope Scope { get; set; }
            string RemoteAddresses { get; set; }
            bool Enabled { get; set; }
        }
    }


    namespace V2
    {
        /// <summary>
        /// Root of the V2 API; C# cannot declare named properties that take arguments, so each
        /// per-profile COM property is split into get_ and set_ methods sharing one DispId.
        /// </summary>
        [TypeLibType(4160), Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
        public interface INetFwPolicy2
        {
            /// <summary>
            /// A flag set, so several profiles can be current together, e.g. Private | Public = 6.
            /// </summary>
            [DispId(1)]
            NetFwProfileType2 CurrentProfileTypes { get; }
            /// <summary>
            /// Takes the profile whose setting is read; set_FirewallEnabled below writes the same
            /// DispId 2 property.
            /// </summary>
            [DispId(2)]
            bool get_FirewallEnabled(NetFwProfileType2 profileType);
            [DispId(2)]
            void set_FirewallEnabled(NetFwProfileType2 profileType, bool enabled);
            [DispId(3)]
            object get_ExcludedInterfaces(NetFwProfileType2 profileType);
            [DispId(3)]
            void set_ExcludedInterfaces(NetFwProfileType2 profileType, object interfaces);
            [DispId(4)]
            bool get_BlockAllInboundTraffic(NetFwProfileType2 profileType);
            [DispId(4)]
            void set_BlockAllInboundTraffic(NetFwProfileType2 profileType, bool block);
            [DispId(5)]
            bool get_NotificationsDisabled(NetFwProfileType2 profileType);
            [DispId(5)]
            void set_NotificationsDisabled(NetFwProfileType2 profileType, bool disabled);
            [DispId(6)]
            bool get_UnicastResponsesToMulticastBroadcastDisabled(NetFwProfileType2 profileType);
            [DispId(6)]
            void set_UnicastResponsesToMulticastBroadcastDisabled(NetFwProfileType2 profileType, bool disabled);
            /// <summary>
            /// Firewall rules as an INetFwRules collection, keyed by rule name.
            /// </summary>
            [DispId(7)]
            INetFwRules Rules { get; }
            [DispId(8)]
            INetFwServiceRestriction ServiceRestriction { get; }
            /// <summary>
            /// The first argument is a bitmask, so one call can cover several profiles; the group
            /// is passed by its BSTR name.
            /// </summary>
            [DispId(9)]
            void EnableRuleGroup(NetFwProfileType2 profileTypesBitmask, [MarshalAs(UnmanagedType.BStr), In] string group, [In] bool enable);
            [DispId(10)]
            bool IsRuleGroupEnabled(NetFwProfileType2 profileTypesBitmask, [MarshalAs(UnmanagedType.BStr), In] string group);
            [DispId(11)]
            void RestoreLocalFirewallDefaults();
            [DispId(12)]
            NetFwAction get_DefaultInboundAction(NetFwProfileType2 profileType);
            [DispId(12)]
            void set_DefaultInboundAction(NetFwProfileType2 profileType, NetFwAction action);
            [DispId(13)]
            NetFwAction get_DefaultOutboundAction(NetFwProfileType2 profileType);
            [DispId(13)]
            void set_DefaultOutboundAction(NetFwProfileType2 profileType, NetFwAction action);
            /// <summary>
            /// Unlike IsRuleGroupEnabled, takes no profile argument, only the group name.
            /// </summary>
            [DispId(14)]
            bool get_IsRuleGroupCurrentlyEnabled([MarshalAs(UnmanagedType.BStr), In] string group);
            [DispId(15)]
            NetFwModifyState LocalPolicyModifyState { get; }
        }

        /* Products Collection */
        [Guid("71881699-18f4-458b-b892-3ffce5e07f75"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwProduct
        {
            object RuleCategories { get; set; }
            string DisplayName { get; set; }
            string PathToSignedProductExe { get; }
        }

        [Guid("39EB36E0-2097-40BD-8AF2-63A13B525362"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwProducts : IEnumerable
        {
            int Count { get; }
            /// <summary>
            /// The registration result is marshalled as a bare IUnknown and exposed only as object.
            /// </summary>
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object Register(INetFwProduct product);
            /// <summary>
            /// Indexed by position, unlike INetFwRules which is keyed by name.
            /// </summary>
            INetFwProduct this[int index] { get; }
            new IEnumerator GetEnumerator();
        }

        /* Rules Collection */
        [Guid("9C27C8DA-189B-4DDE-89F7-8B39A316782C"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwRule2 : INetFwRule
        {
            /// <summary>
            /// Adds edge traversal to the rule members it inherits.
            /// </summary>
            NetFwEdgeTraversalType EdgeTraversalOptions
            {
                get;
                set;
            }
        }

        [Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwRules : IEnumerable
        {
            int Count
            {
                get;
            }

            /// <summary>
            /// Add takes a rule object, while Remove and the indexer both identify rules by name.
            /// </summary>
            void Add([In]INetFwRule rule);
            void Remove([In]String name);
            INetFwRule this[string name] { get; }
            new IEnumerator GetEnumerator();
        }

        [Guid("8267BBE3-F890-491C-B7B6-2DB1EF0E5D2B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwServiceRestriction
        {
            /// <summary>
            /// Takes the service and application names plus two switches: whether to restrict the
            /// service and whether the restriction is tied to the service SID.
            /// </summary>
            void RestrictService([MarshalAs(UnmanagedType.BStr), In] string serviceName, [MarshalAs(UnmanagedType.BStr), In] string AppName, [In] bool restrictService, [In] bool serviceSidRestricted);
            bool ServiceRestricted([MarshalAs(UnmanagedType.BStr), In] string serviceName, [MarshalAs(UnmanagedType.BStr), In] string appName);
            /// <summary>
            /// A rule collection separate from INetFwPolicy2.Rules, reached through the service
            /// restriction object.
            /// </summary>
            INetFwRules Rules
            {
                get;
            }
        }

    }
}
