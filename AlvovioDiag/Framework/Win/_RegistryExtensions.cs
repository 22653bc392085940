/*
 * Declares registry hive and value-type enums whose numbers are the raw Windows values: the
 * predefined hive handles, such as 0x80000000 for the classes root, and the REG_* codes from Winx.
 * RegHive uses RegHiveConverter as its TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices.ComTypes;
using System.Security.AccessControl;

namespace Alvovio.Diag.Framework.Win
{
    [TypeConverter(typeof(RegHiveConverter))]
    public enum RegHive : uint
    {
        ClassesRoot = 0x80000000,
        CurrentUser = 0x80000001,
        LocalMachine = 0x80000002,
        Users = 0x80000003,
        CurrentConfig = 0x80000005,
        Local = LocalMachine
    }

    public enum RegValueKind : uint
    {
        Unknown = 0,
        String = Winx.REG_SZ,
        ExpandString = Winx.REG_EXPAND_SZ,
        Binary = Winx.REG_BINARY,
        Dword = Winx.REG_DWORD,
        DwordBigEndian = Winx.REG_DWORD_BIG_ENDIAN,
        Link = Winx.REG_LINK,
        MultiString = Winx.REG_MULTI_SZ,
        ResourceList = Winx.REG_RESOURCE_LIST,
        FullResourceDescriptor = Winx.REG_FULL_RESOURCE_DESCRIPTOR,
        ResourceRequirementsList = Winx.REG_RESOURCE_REQUIREMENTS_LIST,
        Qword = Winx.REG_QWORD,
        /// <summary>
        /// Aliases share a value, so Enum.ToString on such a value may return any of its names.
        /// </summary>
        DWORD = Dword,
        DWord = Dword,
        SZ = String
    }
}
