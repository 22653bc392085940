using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.WinApi.WindowsFirewall
{
    namespace V1
    {
        /// <summary>
        /// A firewall profile of the older (Windows XP SP2) API, as returned by
        /// INetFwPolicy.CurrentProfile and GetProfileByType.
        /// </summary>
        [Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwProfile
        {
            NetFwProfileType Type { get; }
            bool FirewallEnabled { get; set; }
            bool ExceptionsNotAllowed { get; set; }
            bool NotificationsDisabled { get; set; }
            bool UnicastResponsesToMulticastBroadcastDisabled { get; set; }
            INetFwRemoteAdminSettings RemoteAdminSettings { get; }
            INetFwOpenPorts GloballyOpenPorts { get; }
            INetFwServices Services { get; }
            INetFwAuthorizedApplications AuthorizedApplications { get; }
        }
    }

    namespace V2
    {
        /// <summary>
        /// A rule of Windows Firewall with Advanced Security, as enumerated from INetFwRules.
        /// Ports and addresses are comma-separated lists; Profiles is a NetFwProfileType2 mask.
        /// </summary>
        [Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface INetFwRule
        {
            string Name { get; set; }
            string Description { get; set; }
            string ApplicationName { get; set; }
            string serviceName { get; set; }
            int Protocol { get; set; }
            string LocalPorts { get; set; }
            string RemotePorts { get; set; }
            string LocalAddresses { get; set; }
            string RemoteAddresses { get; set; }
            string IcmpTypesAndCodes { get; set; }
            NetFwRuleDirection Direction { get; set; }
            object Interfaces { get; set; }
            string InterfaceTypes { get; set; }
            bool Enabled { get; set; }
            string Grouping { get; set; }
            int Profiles { get; set; }
            bool EdgeTraversal { get; set; }
            NetFwAction Action { get; set; }
        }
    }
}
