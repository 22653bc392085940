/*
 * Declares bit-flag enums for IIS access and authentication settings, and a constant key for a
 * target folder variable.
 */
using System;
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Members are separate powers of two, so settings combine with bitwise OR, and zero means no
    /// access.
    /// </summary>
    [Flags()] enum AccessFlags
    {
        AccessNoAccess = 0,
        AccessRead = 1,
        AccessWrite = 2,
        AccessExecute = 4,
        AccessSource = 16,
        AccessScript = 512,
        AccessNoRemoteWrite = 1024,
        AccessNoRemoteRead = 4096,
        AccessNoRemoteExecute = 8192,
        AccessNoRemoteScript = 16384,
    }

    /// <summary>
    /// There is no zero member, so an empty value has no name.
    /// </summary>
    [Flags()] enum AuthFlags
    {
        AuthAnonymous = 1,
        AuthBasic = 2,
        AuthNTLM = 4,
        AuthMD5 = 16,
        AuthPassport = 64,
    }

    /// <summary>
    /// Variable Static Method and Variable mappings
    /// </summary>
    public static partial class Var
    {
        public static partial class Folder
        {
            public const string TargetDir = @"EPConsole.Folder.TargetDir";
        }
    }
}
