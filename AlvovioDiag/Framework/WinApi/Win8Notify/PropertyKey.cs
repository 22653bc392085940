using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.WinApi.Win8Notify
{
    /// <summary>
    /// PROPERTYKEY: a property set and the id of a property in it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PropertyKey
    {
        public Guid FormatId;
        public Int32 PropertyId;
    }

    /// <summary>
    /// PROPVARIANT: a type tag and a value. The value union starts at offset 8; the second pointer
    /// at 12 gives the struct its native size (16 bytes in 32-bit, 24 in 64-bit processes).
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct PropVariant
    {
        [FieldOffset(0)]
        public VarType VarType;
        [FieldOffset(8)]
        public IntPtr PointerValue;
        [FieldOffset(12)]
        private IntPtr _pointerValue2;
    }
}
