namespace Alvovio.Diag.Framework
{
    public class SdOs
    {
        public SdOs()
        {
        }
        
        /// <summary>
        /// Values are fixed explicit numbers, so they can be stored or compared as integers; OsX
        /// sits apart at 100.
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
            OsX              = 100,
        };

        public enum OsArchitecture
        {
            /// <summary>
            /// Each value equals its bit width.
            /// </summary>
            Win32            = 32,
            Win64            = 64,
        };

        public enum OsPlatformType
        {
            Workstation        = 0,
            Server   = 1,
        };
    }
}
