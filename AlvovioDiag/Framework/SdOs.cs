/*
 * Groups three enums that name an operating system, its bitness and a workstation/server split.
 * Most members are aliases: several names share one value, so parsing any spelling yields the same
 * number. Converting such a value back to text, however, may yield any of the names that share it.
 */
namespace Alvovio.Diag.Framework
{
    public class SdOs
    {
        public SdOs()
        {
        }
        
        /// <summary>
        /// Windows releases run from 1 to 16 in sequence, with 0 for unknown; the later members
        /// only add spellings of these values.
        /// </summary>
        public enum OsType
        { 
            Unknown          = 0,
            Win95            = 1,
            Win98            = 2,
            Win98SE          = 3,
            WinMe            = 4,
            NT351            = 5,
            NT40             = 6,
            NT2000           = 7,
            WinXP            = 8,
            Win2003          = 9,
            Win2003R2        = 10,
            WinVista         = 11,
            Win2008          = 12,
            Win7             = 13,
            Win2008R2        = 14,
            Win8Client       = 15,
            Win2012          = 16,    
            /// <summary>
            /// Placed at 100, apart from the Windows range.
            /// </summary>
            OsX              = 100,
            /// <summary>
            /// From here on, every member reuses a value above; service-pack names such as W2kSp4
            /// have no value of their own and equal NT2000.
            /// </summary>
            Os_Unknown       = Unknown,
            Os_95            = Win95,
            Os_98            = Win98,
            Os_98SE          = Win98SE,
            Os_Me            = WinMe,
            Os_NT351         = NT351,
            Os_NT40          = NT40,
            Os_2000          = NT2000,
            W2k              = NT2000,
            W2kSp1           = NT2000,
            W2kSp4           = NT2000,
            Os_XP            = WinXP,
            Wxp              = WinXP,
            XpSp2            = WinXP,
            WxpSp3           = WinXP,
            Os_2003          = Win2003,
            Os_2003_R2       = Win2003R2,
            Os_Vista         = WinVista,
            Os_2008          = Win2008,
            Os_7             = Win7,
            Os_2008_R2       = Win2008R2,
            Os_8             = Win8Client,
            Os_2012          = Win2012,
            WinXp            = WinXP,
            Win2k3           = Win2003,
            Vista            = WinVista,
            Win2k8           = Win2008,
            WinServer2008    = Win2008,
            Win2k8R2         = Win2008R2,
            WinServer2008R2  = Win2008R2,
            WinServer2008_R2_64 = Win2008R2,
            Win2k3_64        = Win2003,
            WinVistaX86      = WinVista,
            WinXp_64         = WinXP,
            Win2000          = NT2000,
            Windows_XP_x64   = WinXP,
            Windows2008      = Win2008,
            Windows8         = Win8Client,
        };

        public enum OsArchitecture
        {
            /// <summary>
            /// The values are the bit widths, so a cast to int gives 32 or 64.
            /// </summary>
            Win32            = 32,
            Win64            = 64,
            x86              = Win32,
            Arch_32          = Win32,
            Bit32            = Win32,
            x64              = Win64,
            X64              = Win64,
            amd64            = Win64,
            Arch_64          = Win64,
            Architecture64bit = Win64,
            Bit64            = Win64,
            Os64             = Win64,
            Sixty_Four       = Win64,
        };

        public enum OsPlatformType
        {
            Workstation        = 0,
            Server   = 1,
            /// <summary>
            /// Windows64 shares Server's value 1, so once stored the two can't be told apart.
            /// </summary>
            Windows64 = Server,
        };
    }
}
