/*
 * Reads Windows security descriptors for files and registry keys into FileSecurity and
 * RegistrySecurity objects, and resolves a SecurityIdentifier to an account name and domain. Each
 * public method makes two kinds of advapi32 call. A first call with no buffer learns the required
 * size. A buffer of that size is then allocated and the call is repeated until the reported size
 * fits. The nested class holds the raw P/Invoke declarations and a file-specific wrapper. The
 * descriptor methods throw Win32Exception on failure, while LookupAccountSid returns false.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Alvovio.Diag.Framework.WinApi
{
    public static class Permissions
    {
        /// <summary>
        /// These bit values are passed unchanged to the native calls to choose which descriptor
        /// parts are returned; the methods here always request Owner, Group and Dacl together.
        /// </summary>
        [Flags]
        public enum SecurityInformation : uint
        {
            Owner = 0x00000001,
            Group = 0x00000002,
            Dacl = 0x00000004,
            Sacl = 0x00000008,
            Label = 0x00000010,
            ProtectedDacl = 0x80000000,
            ProtectedSacl = 0x40000000,
            UnprotectedDacl = 0x20000000,
            UnprotectedSacl = 0x10000000,
        }

        private class _internals
        {
            [DllImport("advapi32.dll", EntryPoint = "GetFileSecurity", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool GetFileSecurity
                (string lpFileName, SecurityInformation RequestedInformation,
                byte[] pSecurityDescriptor, uint nLength, out uint lpnLengthNeeded);

            [DllImport("advapi32.dll", EntryPoint = "RegGetKeySecurity")]
            public static extern int RegGetKeySecurity
                (IntPtr hKey, SecurityInformation RequestedInformation,
                byte[] pSecurityDescriptor, ref uint lpcbSecurityDescriptor);

            [DllImport("advapi32.dll", EntryPoint="LookupAccountSid", CharSet=CharSet.Auto, SetLastError=true)]
            public static extern bool LookupAccountSid([In] string lpSystemName, 
                [In] byte[] lpSid, 
                [MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder lpName, 
                ref uint cchName, 
                [MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder lpReferencedDomainName, 
                ref uint cchReferencedDomainName, 
                out SID_NAME_USE pSidNameUse);

            /// <summary>
            /// A null buffer is sent with length 0, so the call only reports the size it needs in
            /// length_needed. The call runs inside a DisableWow64 scope built from the flag, and
            /// that scope is disposed before the method returns.
            /// </summary>
            public static bool GetFileSecurity(string filename,
                byte[] b, out uint length_needed, bool disable_wow64)
            {
                using (new DisableWow64(disable_wow64))
                {
                    return GetFileSecurity(filename, SecurityInformation.Dacl | SecurityInformation.Group | SecurityInformation.Owner,
                        b, b == null ? 0 : (uint)b.Length, out length_needed);
                }
            }
        }

        public static FileSecurity GetFileSecurity(string filename, bool disable_wow64)
        {
            uint length_needed = 0;
            // The probe's return value is ignored and only length_needed is checked. If
            // length_needed stays 0, the last Win32 error is thrown below.
            _internals.GetFileSecurity(filename, null, out length_needed, disable_wow64);
            if (length_needed > 0)
            {
                byte[] security = null;
                // Allocates a fresh buffer of the last reported size and retries while that size
                // exceeds the buffer just used. A failed call throws rather than retrying.
                do
                {
                    security = new byte[length_needed];
                    if (!_internals.GetFileSecurity(filename, security, out length_needed, disable_wow64))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                while (length_needed > security.Length);
                FileSecurity ret = new FileSecurity();
                ret.SetSecurityDescriptorBinaryForm(security);
                return ret;
            }
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        public static RegistrySecurity RegGetKeySecurity(IntPtr hkey)
        {
            uint length_needed = 0;
            int error = _internals.RegGetKeySecurity(hkey, SecurityInformation.Dacl | SecurityInformation.Group | SecurityInformation.Owner,
                null, ref length_needed);
            // The registry function returns its error code directly instead of setting the last
            // error. The descriptor is fetched only when the probe returns 122 with a nonzero
            // size; any other probe result is thrown as that code.
            if (error == 122 && length_needed > 0)
            {
                byte[] security = null;
                do
                {
                    security = new byte[length_needed];
                    error = _internals.RegGetKeySecurity(hkey, SecurityInformation.Dacl | SecurityInformation.Group | SecurityInformation.Owner,
                        security, ref length_needed);
                    if (error != 0)
                    {
                        throw new Win32Exception(error);
                    }
                }
                while (length_needed > security.Length);
                RegistrySecurity ret = new RegistrySecurity();
                ret.SetSecurityDescriptorBinaryForm(security);
                return ret;
            }
            throw new Win32Exception(error);
        }

        public enum SID_NAME_USE : uint
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer,
            SidTypeLabel
        }
        /// <summary>
        /// Probes with null buffers to get the name and domain lengths, then allocates builders one
        /// character larger and calls again. Returns false, leaving name and domain null, when both
        /// lengths are 0 or the second call fails. type holds whatever the last native call wrote.
        /// </summary>
        public static bool LookupAccountSid(SecurityIdentifier sid, out string name, out string domain, out SID_NAME_USE type)
        {
            byte[] sid_contents = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sid_contents, 0);
            name = null;
            domain = null;
            uint namelen = 0, domlen = 0;
            _internals.LookupAccountSid(null, sid_contents, null, ref namelen, null, ref domlen, out type);
            if (namelen + domlen > 0)
            {
                System.Text.StringBuilder n = new System.Text.StringBuilder((int)(namelen + 1));
                System.Text.StringBuilder d = new System.Text.StringBuilder((int)(domlen + 1));
                if (_internals.LookupAccountSid(null, sid_contents,
                    n, ref namelen, d, ref domlen, out type))
                {
                    name = n.ToString();
                    domain = d.ToString();
                    return true;
                }
            }
            return false;
        }
    }
}
