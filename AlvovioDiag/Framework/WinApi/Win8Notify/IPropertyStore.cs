/*
 * COM interop declarations for shell property stores: the vtable-bound IPropertyStore interface,
 * shell-link path flags, and one property-variant type code.
 */
using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.WinApi.Win8Notify
{
    /// <summary>
    /// Declared as IUnknown-based, so members map to vtable slots in declaration order.
    /// </summary>
    [Guid("886d8eeb-8cf2-4446-8d02-cdba1dbdcf99")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyStore
    {
        uint Count { get; }

        PropertyKey GetAt(uint iProp);

        PropVariant GetValue(ref PropertyKey key);

        void SetValue(ref PropertyKey key, ref PropVariant propvar);

        void Commit();
    }

    [Flags]
    public enum ShellLinkGetPathFlags
    {
        ShortPath = 0x01,
        UNCPriority = 0x02,
        RawPath = 0x04,
        RelativePriority = 0x08
    }

    public enum VarType : short
    {
        LPWStr = 31,
    }
}
