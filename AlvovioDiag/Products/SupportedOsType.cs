/*
 * Describes a supported OS type, architecture mask and minimum service pack, with an extension
 * that tests the mask against a system architecture.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    public class SupportedOsType
    {
        [Flags]
        public enum OsArchitecture { x86 = 32, x64 = 64, AnyIntel = x86 | x64 };


        public SupportedOsType()
        {
            Architecture = OsArchitecture.AnyIntel;
        }

        public SdOs.OsType OsType { get; set; }
        public OsArchitecture Architecture { get; set; }
        public int MinServicePack { get; set; }
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// True when the two integer values share any bit; with AnyIntel (96) and a system value of
        /// 64, 96 &amp; 64 = 64, so true.
        /// </summary>
        public static bool Supports(this SupportedOsType.OsArchitecture supported, SdOs.OsArchitecture system)
        {
            return ((int)supported & (int)system) != 0;
        }
    }
}
