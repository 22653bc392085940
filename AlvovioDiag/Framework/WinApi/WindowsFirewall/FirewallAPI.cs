/*
 * Enumerations passed to and returned by the Windows Firewall COM interfaces; their numeric values
 * are the ones the firewall API receives, so renumbering them changes what the API is told.
 */
using System.Runtime.InteropServices;
// ReSharper disable InconsistentNaming
// ReSharper disable RedundantAttributeUsageProperty

namespace Alvovio.Diag.Framework.WinApi.WindowsFirewall
{
    public enum NetFwProfileType
    {
        Domain = 0,
        Standard = 1,
        Current = 2
    }

    public enum NetFwIpVersion
    {
        IPv4 = 0,
        IPv6 = 1,
        Any = 2
    }

    public enum NetFwIpProtocol
    {
        TCP = 6,
        UDP = 17,
        Any = 256
    }

    public enum NetFwRuleDirection
    {
        In = 1,
        Out = 2,
    }

    public enum NetFwScope
    {
        All = 0,
        LocalSubnet = 1,
        Custom = 2,
        /// <summary>
        /// Alias with the same value 1, so both names convert to one scope.
        /// </summary>
        Local_Subnet = LocalSubnet
    }

    public enum NetFwServiceType
    {
        FileAndPrint = 0,
        UPnP = 1,
        RemoteDesktop = 2,
        None = 3,
    }
}
