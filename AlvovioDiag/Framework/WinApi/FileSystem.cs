/*
 * Wraps Win32 file-system, device and version-resource calls in static helpers that report failure
 * in one of three ways: as a Win32 error code (the Try methods), as an exception, or as a fallback
 * value such as BusType.Unknown, null or an empty string. Most public methods take a flag that
 * runs the native call inside a DisableWow64 using-scope, so the change lasts only for that call
 * and ends when the scope is disposed. Handles are handed back to the caller to manage. A search
 * handle from TryFindFirstFile is advanced with FindNextFile and released with FindClose. A file
 * handle from the open methods feeds SeekFile and ReadFile and is then released with CloseHandle.
 * The nested _Internals class holds the search, open, seek, read and device-query imports, and the
 * end of the file builds Windows command-line arguments by quoting and backslash escaping.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Alvovio.Diag.Framework.WinApi {
	/// <summary>
	/// Several utility functions relating to the Windows file system.
	/// </summary>
	public static class FileSystem {
		/// <summary>
		/// We can't use MAX_PATH from the FindFirstFile code for any of the other calls, and it seems that theirs is technically not the correct value.
		/// </summary>
		public const int MAX_PATH = 260;
		
		/// <summary>
		/// Maximum length of alternate 8.3 name. As with MAX_PATH, .Net code uses a slightly different value for its FindFirstFile call.
		/// </summary>
		public const int MAX_ALTERNATE = 14;

		// P/Invoke structures and (some) functions

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WIN32_FIND_DATA {
			/// <summary>
			/// Bit set of the FILE_ATTRIBUTE_* flags declared below, so a directory test is
			/// (dwFileAttributes &amp; FileAttributes.Directory) != 0.
			/// </summary>
			public FileAttributes dwFileAttributes;
			/// <summary>
			/// The three FILETIME fields are 64-bit tick counts split into two 32-bit halves and
			/// must be recombined before conversion to a DateTime.
			/// </summary>
			public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
			/// <summary>
			/// The size is split into two halves: the full size is ((long)nFileSizeHigh &lt;&lt;
			/// 32) | nFileSizeLow, so high 1 and low 0 means 4294967296 bytes.
			/// </summary>
			public uint nFileSizeHigh;
			public uint nFileSizeLow;
			/// <summary>
			/// Placeholders that keep later fields at their native offsets; their values are not
			/// read here.
			/// </summary>
			public int dwReserved0;
			public int dwReserved1;
			/// <summary>
			/// Marshalled as an inline character array of MAX_PATH chars, so the struct's size
			/// depends on this constant matching the native layout.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
			public string cFileName;
			/// <summary>
			/// Same inline marshalling as cFileName, sized by MAX_ALTERNATE.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ALTERNATE)]
			public string cAlternate;
		}

		/// <summary>
		/// Single-bit masks, so they can be ORed together and tested with a bitwise AND;
		/// SHGetFileInfoExeType passes FILE_ATTRIBUTE_NOT_CONTENT_INDEXED as its flags argument.
		/// </summary>
		public const uint FILE_ATTRIBUTE_READONLY = 0x00000001;
		public const uint FILE_ATTRIBUTE_HIDDEN = 0x00000002;
		public const uint FILE_ATTRIBUTE_SYSTEM = 0x00000004;
		public const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
		public const uint FILE_ATTRIBUTE_ARCHIVE = 0x00000020;
		public const uint FILE_ATTRIBUTE_DEVICE = 0x00000040;
		public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
		public const uint FILE_ATTRIBUTE_TEMPORARY = 0x00000100;
		public const uint FILE_ATTRIBUTE_SPARSE_FILE = 0x00000200;
		public const uint FILE_ATTRIBUTE_REPARSE_POINT = 0x00000400;
		public const uint FILE_ATTRIBUTE_COMPRESSED = 0x00000800;
		public const uint FILE_ATTRIBUTE_OFFLINE = 0x00001000;
		public const uint FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x00002000;
		public const uint FILE_ATTRIBUTE_ENCRYPTED = 0x00004000;

		/// <summary>
		/// Holds the raw P/Invoke declarations and structures that the public wrappers call, so
		/// callers only see the checked managed methods.
		/// </summary>
		private class _Internals {
            /// <summary>
            /// Raw overload with explicit buffer sizes; the private overload further down computes
            /// those sizes from the structs.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            private static extern bool DeviceIoControl(
				IntPtr hDevice,
				Ioctl dwIoControlCode,
				ref StoragePropertyQuery lpInBuffer,
				int nInBufferSize,
				ref StorageDeviceDescriptor lpOutBuffer,
				int nOutBufferSize,
				out uint lpBytesReturned,
				IntPtr lpOverlapped);

			public enum ShareMode : int {
				FILE_SHARE_READ = 0x00000001,
				FILE_SHARE_WRITE = 0x00000002,
				FILE_SHARE_DELETE = 0x00000004,
				/// <summary>
				/// Combines all three share bits (value 7), so the handle does not block other
				/// processes from reading, writing or deleting the file while it is open.
				/// </summary>
				FILE_SHARE_ALL = FILE_SHARE_READ | FILE_SHARE_WRITE | FILE_SHARE_DELETE,
			}
            /// <summary>
            /// Only OPEN_EXISTING is declared, so every CreateFile call here fails rather than
            /// creating a missing file.
            /// </summary>
            public enum CreationDisposition : int
            {
                OPEN_EXISTING = 3,
            }
            public enum CreateFileFlags : int
            {
                None = 0,
            }
			public enum FileAccess : uint
			{
				GENERIC_READ = 0x80000000,
			}

			/// <summary>
			/// Returns INVALID_HANDLE_VALUE on failure, and the reason is only available from
			/// Marshal.GetLastWin32Error because SetLastError is true.
			/// </summary>
			[DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			public static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);

			[DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			public static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);

			/// <summary>
			/// Every caller in this file checks the returned handle against both zero and -1 before
			/// using it.
			/// </summary>
			[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern IntPtr CreateFile(
				string lpFileName,
				[MarshalAs(UnmanagedType.U4)] FileAccess dwDesiredAccess,
				[MarshalAs(UnmanagedType.U4)] ShareMode dwShareMode,
				IntPtr SecurityAttributes,
				[MarshalAs(UnmanagedType.U4)] CreationDisposition dwCreationDisposition,
				[MarshalAs(UnmanagedType.U4)] CreateFileFlags dwFlagsAndAttributes,
				IntPtr hTemplateFile);

			/// <summary>
			/// The move method is passed as the SeekFrom value, whose numbers 0, 1 and 2 are the
			/// begin, current and end origins that SetFilePointerEx expects.
			/// </summary>
			[DllImport("kernel32.dll", SetLastError = true)]
			public static extern bool SetFilePointerEx(IntPtr hFile, long liDistanceToMove, ref long lpNewFilePointer, [MarshalAs(UnmanagedType.U4)] SeekFrom dwMoveMethod);

			/// <summary>
			/// The caller's buffer is passed straight to native code, so nNumberOfBytesToRead must
			/// not exceed lpBuffer.Length.
			/// </summary>
			[DllImport("kernel32.dll", SetLastError = true)]
			public static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);
			
			/// <summary>
			/// Sends the storage-property query with a default StoragePropertyQuery, whose zero
			/// fields select PropertyId Device and QueryType Standard, and reads the bus type from
			/// the returned descriptor.
			/// </summary>
			public static BusType GetDriveBusType(IntPtr hDrive) {
                var query = new StoragePropertyQuery();
                var result = new StorageDeviceDescriptor();
                uint bytes_returned;

                // The byte-count check makes sure the driver filled at least the whole fixed
                // descriptor, including the BusType field, before that field is trusted.
                if (DeviceIoControl(hDrive, Ioctl.StorageQueryProperty, query, ref result, out bytes_returned) &&
                    bytes_returned >= Marshal.SizeOf(result)) {
                    return result.BusType;
                }

                // Reached when the ioctl fails or returns a short descriptor.
                return FileSystem.BusType.Unknown;
            }

            /// <summary>
            /// Computes both buffer sizes with Marshal.SizeOf, so the native call never writes past
            /// the managed StorageDeviceDescriptor.
            /// </summary>
            private static bool DeviceIoControl(IntPtr hDevice, Ioctl IoControlCode, StoragePropertyQuery in_data, ref StorageDeviceDescriptor out_data, out uint n_bytes_returned) {
                return DeviceIoControl(
                    hDevice,
                    IoControlCode,
                    ref in_data,
                    Marshal.SizeOf(in_data),
                    ref out_data,
                    Marshal.SizeOf(out_data),
                    out n_bytes_returned,
                    IntPtr.Zero);
            }

            /// <summary>
            /// Named control code passed to DeviceIoControl; GetDriveBusType uses only this one.
            /// </summary>
            private enum Ioctl : int {
                StorageQueryProperty = 0x002D1400,
            }

            // P/Invoke structures
            private struct StorageDeviceDescriptor {
                /// <summary>
                /// Fields are laid out sequentially to mirror the native descriptor header; the
                /// offset fields point into the raw buffer and are not read here.
                /// </summary>
                public uint Version;
                public uint Size;
                public byte DeviceType;
                public byte DeviceTypeModifier;
                public byte RemovableMedia;
                public byte CommandQueueing;
                public uint VendorIdOffset;
                public uint ProductIdOffset;
                public uint ProductRevisionOffset;
                public uint SerialNumberOffset;
                public BusType BusType;
                public uint RawPropertiesLength;
            }

            /// <summary>
            /// Input to the storage-property ioctl; only the default Device/Standard combination is
            /// sent in this file.
            /// </summary>
            private struct StoragePropertyQuery {
                public enum Id : int {
                    Device          = 0x0,
                    Adapter         = 0x1,
                    DeviceId        = 0x2,
                    DeviceUniqueId  = 0x3,
                    DeviceWriteCache = 0x4,
                    Miniport        = 0x5,
                    AccessAlignment = 0x6,
                    DeviceSeekPenalty = 0x7,
                    DeviceTrim      = 0x8,
                    DeviceWriteAggregation = 0x9,
                    DeviceTelemetry = 0xA,
                    DeviceLBProvisioning = 0xB,
                    DevicePower     = 0xC,
                    DeviceCopyOffload = 0xD,
                    DeviceResiliency = 0xE,
                };
                public enum Type : int {
                    Standard        = 0x0,
                    Exists          = 0x1,
                    Mask            = 0x2,
                };
                /// <summary>
                /// Field order matters because the struct is marshalled by reference as the ioctl
                /// input buffer.
                /// </summary>
                public Id PropertyId;
                public Type QueryType;
                public byte AdditionalParameters;
            }
		}

		// Managed types

		/// <summary>
		/// Bus types.
		/// </summary>
		public enum BusType:int {
			/// <summary>
			/// The numbering follows the bus-type values reported by the storage descriptor, so
			/// Unknown must stay 0 and the order of the members must not change, because each later
			/// member takes the next integer.
			/// </summary>
			Unknown = 0,
			SCSI,
			ATAPI,
			ATA,
			IEEE1394,
			SSA,
			Fibre,
			USB,
			RAID,
			iSCSI,
			SAS,
			SATA,
			SD,
			MMC,
			Virtual,
			FileBackedVirtual,
			Spaces,
		};

        /// <summary>
        /// Returns the needed buffer size, counting the terminating null, when the buffer is too
        /// small, and otherwise the copied length without the null; the managed wrapper below
        /// relies on this difference.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern int GetLongPathName(
            [MarshalAs(UnmanagedType.LPTStr)] string lpszShortPath,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszLongPath,
            [MarshalAs(UnmanagedType.U4)] int cchBuffer);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath,
            [MarshalAs(UnmanagedType.U4)] int cchBuffer);

        /// <summary>
        /// Has no CharSet, so the ANSI form is bound, which matches the PtrToStringAnsi read in
        /// VersionInfo.
        /// </summary>
        [DllImport("version.dll")]
        private static extern bool VerQueryValue(Byte[] pBlock, String lpSubBlock, out IntPtr lplpBuffer, out int puLen);

        /// <summary>
        /// Returns 0 when the file has no version resource or cannot be read, and GetVersionInfo
        /// treats that as "no info".
        /// </summary>
        [DllImport("version.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern uint GetFileVersionInfoSize(
           string lptstrFilename, IntPtr lpdwHandle);

        [DllImport("version.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool GetFileVersionInfo(
           string lptstrFilename, uint dwHandle, uint dwLen, byte[] data);

        /// <summary>
        /// A one-element array holding '\0', used to trim trailing null characters from version
        /// strings.
        /// </summary>
        private static char[] nulls = new Char[1];
        /// <summary>
        /// Set after the first SfcIsFileProtected call so that the warm-up call in IsFileProtected
        /// runs once per process.
        /// </summary>
        private static bool _sfc_dll_initialized = false;

        [DllImport("sfc.dll")]
        private static extern bool SfcIsFileProtected(
                   IntPtr RpcHandle,
                   [MarshalAs(UnmanagedType.LPWStr)]
                   string ProtFileName);

        /// <summary>
        /// The result is a pointer-sized integer whose meaning depends on the flags passed;
        /// SHGetFileInfoExeType casts it to uint.
        /// </summary>
        [DllImport("Shell32.dll")] static extern UIntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, IntPtr psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// Get the drive letter's bus type.
        /// </summary>
        /// <param name="letter">Drive letter.</param>
        /// <returns>Any of the <see cref="BusType"/> values, or <see cref="BusType.Unknown"/> on failure.</returns>
        public static BusType GetDriveBusType(Char letter) {
            // Anything that is not an ASCII letter is rejected before a device path is built from
            // it.
            if ((letter < 'a' || letter > 'z') &&
                (letter < 'A' || letter > 'Z')) {
                return BusType.Unknown;
            }

            // Starts at zero so the finally block can tell whether CreateFile ever returned a real
            // handle.
            IntPtr hDrive = IntPtr.Zero;

            try {
                // Opens the volume device (for example \\.\C:) rather than a file, so the storage
                // ioctl can be sent to it.
                hDrive = _Internals.CreateFile(@"\\.\" + letter + ":",
                    _Internals.FileAccess.GENERIC_READ,
                    _Internals.ShareMode.FILE_SHARE_ALL,
                    IntPtr.Zero,
                    _Internals.CreationDisposition.OPEN_EXISTING,
                    _Internals.CreateFileFlags.None,
                    IntPtr.Zero);

                // A failed open leaves the method through the finally block and falls through to
                // Unknown.
                if (hDrive != IntPtr.Zero && hDrive.ToInt64() != -1) {
                    return FileSystem._Internals.GetDriveBusType(hDrive);
                }
            } finally {
                // The handle is closed even after the successful return above, because finally
                // runs after the return value has been computed.
                if (hDrive != IntPtr.Zero && hDrive.ToInt64() != -1) {
                    CloseHandle(hDrive);
                }
            }
            return BusType.Unknown;
        }

        [DllImport("kernel32.dll")]
        public static extern bool FindClose(IntPtr hFindFile);

        [DllImport("kernel32.dll")]
        public static extern void CloseHandle(IntPtr file_handle);

        /// <summary>
        /// Value -1 returned by CreateFile and FindFirstFile on failure.
        /// </summary>
        public static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary> Finds the first file, doesn't throw any exception if not found. Returns handle and find data. </summary>
        /// <param name="lpFileName">File to find, i.e. @"c:\my_dir\*". </param>
        /// <param name="lpFindFileData">WIN32_FIND_DATA struct containing found file's information. </param>
        /// <returns>Window error code.</returns>
        public static Win.WinError TryFindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData, out IntPtr handle) {
            // The search handle is returned even on failure, so callers must check the returned
            // code before passing it to FindNextFile or FindClose.
            handle = _Internals.FindFirstFile(lpFileName, out lpFindFileData);
            // Maps success to 0 and failure to the last Win32 error, so the returned WinError is 0
            // only when the handle is usable.
            int is_success = handle != IntPtr.Zero && handle != INVALID_HANDLE_VALUE ? 0 : Marshal.GetLastWin32Error();
            return (Win.WinError) is_success;
        }

        /// <summary>
        /// Finds the first file, with option to disable WOW64 File System Redirector.
        /// Doesn't throw any exception if not found.
        /// </summary>
        /// <param name="lpFileName">File to find, i.e. @"c:\my_dir\*".</param>
        /// <param name="lpFindFileData">Output param: found file information.</param>
        /// <param name="disable_wow64"> If true, wow64 redirection is disabled during search. </param>
        /// <param name="handle">Output param: search handle. Important: Caller should use <see cref="FileSystem.FindClose(IntPtr)">FindClose</see> to free handle when finished.</param>
        /// <returns>Windows error code.</returns>
        public static Win.WinError TryFindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData, bool disable_wow64, out IntPtr handle) {
            // The search runs inside the redirection scope, but later FindNextFile calls need
            // their own disable_wow64 flag, because this scope ends on return.
            using (new DisableWow64(disable_wow64)) {
                handle = _Internals.FindFirstFile(lpFileName, out lpFindFileData);
                int is_success = handle != IntPtr.Zero && handle != INVALID_HANDLE_VALUE ? 0 : Marshal.GetLastWin32Error();
                return (Win.WinError)is_success;
            }
        }
		
		/// <summary>
		/// Iterates search, finds the next file in series.
		/// </summary>
		/// <returns>True if next file found; false otherwise.</returns>
		public static bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData, bool disable_wow64) {
            // Each call opens its own redirection scope, so passing the same disable_wow64 value
            // as the matching TryFindFirstFile keeps the search consistent.
            using (new DisableWow64(disable_wow64)) {
				// lpFindFileData is only meaningful when this returns true.
				if(_Internals.FindNextFile(hFindFile, out lpFindFileData)) return true;
				int error = Marshal.GetLastWin32Error();
                // Running out of entries is the normal end of enumeration and returns false; any
                // other error is thrown.
                if (error == (int) Win.WinError.ERROR_NO_MORE_FILES) return false;
                throw new Win32Exception(error);
            }
		}

        /// <summary> Opens file for reading w/ wow64 redirection disabled, throws if it can't. </summary>
        public static IntPtr OpenFileForReading(string path, bool disable_wow64) {
            // The caller owns the returned handle and must release it with CloseHandle.
            using (new DisableWow64(disable_wow64)) {
                IntPtr handle = _Internals.CreateFile(path, 
					_Internals.FileAccess.GENERIC_READ, 
					_Internals.ShareMode.FILE_SHARE_ALL,
					IntPtr.Zero,
					_Internals.CreationDisposition.OPEN_EXISTING,
					_Internals.CreateFileFlags.None,
					IntPtr.Zero);
                // Builds the exception from the last error before any other call can overwrite it.
                if (handle == IntPtr.Zero || handle == INVALID_HANDLE_VALUE) {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                return handle;
            }
        }

        /// <summary>
        /// Open file for reading without throwing, returning the handle and an error code.
        /// </summary>
        /// <param name="path">Path to open.</param>
        /// <param name="disable_wow64">If true, WOW64 file system redirector is disabled during open.</param>
        /// <param name="handle">Output param to hold read file handle.</param>
        /// <returns>Windows error code.</returns>
        public static Win.WinError TryOpenFileForReading(string path, bool disable_wow64, out IntPtr handle) {
            // Same open as OpenFileForReading, but the error comes back as a code instead of an
            // exception; on failure the handle is zero or INVALID_HANDLE_VALUE and must not be
            // closed.
            using (new DisableWow64(disable_wow64)) {
                handle = _Internals.CreateFile(path,
                    _Internals.FileAccess.GENERIC_READ,
                    _Internals.ShareMode.FILE_SHARE_ALL,
					IntPtr.Zero,
					_Internals.CreationDisposition.OPEN_EXISTING,
					_Internals.CreateFileFlags.None,
					IntPtr.Zero);
                int is_success = handle != IntPtr.Zero && handle != INVALID_HANDLE_VALUE ? 0 : Marshal.GetLastWin32Error();
                return (Win.WinError) is_success;
            }
        }

        /// <summary>
        /// The values are the native move-method codes, which is why End is 2 and Current is 1
        /// despite the member order.
        /// </summary>
        public enum SeekFrom : int {
            Beginning = 0,
            End = 2,
            Current = 1,
        }

        /// <summary>Seeks file.</summary>
        /// <returns>New file pointer.</returns>
        public static long SeekFile(IntPtr file_handle, long offset, SeekFrom from) {
            // Receives the absolute position after the move, so SeekFile(h, 0, SeekFrom.End)
            // returns the file length.
            long new_file_pointer = 0;
            if (!_Internals.SetFilePointerEx(file_handle, offset, ref new_file_pointer, from)) {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return new_file_pointer;
        }

        /// <summary> Reads N bytes from file. </summary>
        /// <returns> Number of bytes read. </returns>
        public static UInt32	ReadFile(IntPtr file_handle, UInt32 n_bytes, byte[] data) {
            // Can be less than n_bytes, and is 0 at end of file, so callers loop on the returned
            // count rather than assuming a full buffer.
            uint read = 0;
            if (!_Internals.ReadFile(file_handle, data, n_bytes, out read, IntPtr.Zero)) {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return read;
        }

        /// <summary>Resolve capitalization for a file path using kernel32:GetLongPathName.</summary>
        public static string GetLongPathName(string shortPath) {
            // The first call with no buffer only asks for the required size; for a 10-character
            // long path it returns 11, counting the null.
            int return_len = GetLongPathName(shortPath, null, 0);
            if (return_len > 0) {
                // The capacity equals the reported size so that the second call has room for the
                // terminator.
                StringBuilder buf = new StringBuilder(return_len);
                int actual_len = GetLongPathName(shortPath, buf, return_len);
                // On success the second call returns the length without the null (10 in the
                // example), so any value above the first size means the buffer was still too
                // small.
                if (actual_len > 0 && actual_len <= return_len) {
                    return buf.ToString();
                }
            }
            // Also thrown when the path does not exist, because the size query then returns 0.
            throw new FileLoadException("Could not get long path name of file \"" + shortPath + "\"");
        }

        /// <summary>Resolve between short and long path forms.</summary>
        public static string GetShortPathName(string longPath) {
            // Uses the same two-call size-then-fill pattern as GetLongPathName, with the same
            // length check.
            int return_value = GetShortPathName(longPath, null, 0);
            if (return_value > 0) {
                StringBuilder buf = new StringBuilder(return_value);
                int actual_value = GetShortPathName(longPath, buf, return_value);
                if (actual_value > 0 && actual_value <= return_value) {
                     return buf.ToString();
                }
            }
            throw new FileLoadException("Could not get short path name of file \"" + longPath + "\"");
        }

        /// <summary>
        /// Wraps a raw version-resource block and looks up named string values in it on demand;
        /// each property goes through the indexer.
        /// </summary>
        public class VersionInfo {
            private Byte[] data;

            /// <summary>
            /// Internal so that instances come only from GetVersionInfo, which hands over a block
            /// that GetFileVersionInfo has already filled.
            /// </summary>
            internal VersionInfo(Byte[] data) {
                this.data = data;
            }

            public String FileVersion { get { return this["FileVersion"]; } }
            public String FileDescription { get { return this["FileDescription"]; } }
            public String Comments { get { return this["Comments"]; } }
            public String CompanyName { get { return this["CompanyName"]; } }
            public String ProductName { get { return this["ProductName"]; } }
            public String ProductVersion { get { return this["ProductVersion"]; } }

            /// <summary>
            /// Returns "" rather than null when the block, the translation table or the named value
            /// is missing.
            /// </summary>
            public String this[String name] {
                get {
                    if (data != null) {
                        IntPtr lpBuffer = IntPtr.Zero; int puLen = 0;
                        // Only the first translation entry is used; puLen of at least 4 means one
                        // entry of two 16-bit words exists.
                        if (VerQueryValue(data, @"\VarFileInfo\Translation", out lpBuffer, out puLen) &&
                            lpBuffer != IntPtr.Zero && puLen >= 4) {
                            UInt16 codepage = (UInt16)Marshal.ReadInt16(lpBuffer);
                            UInt16 langid = (UInt16)Marshal.ReadInt16(lpBuffer, 2);
                            // The key is the first word as four hex digits followed by the second;
                            // words 0x0409 and 0x04B0 give \StringFileInfo\040904B0\ plus the
                            // name.
                            String strsubblock = "\\StringFileInfo\\" + codepage.ToString("X4") + langid.ToString("X4") + "\\" + name;
                            IntPtr retstrlenbuf; int retstrlen;
                            if (VerQueryValue(data, strsubblock, out retstrlenbuf, out retstrlen) && retstrlenbuf != IntPtr.Zero && retstrlen > 0) {
                                 // Reads retstrlen characters as ANSI and trims trailing nulls,
                                 // since the reported length can include the terminator.
                                 return Marshal.PtrToStringAnsi(retstrlenbuf, retstrlen).TrimEnd(nulls);
                            }
                        }
                    }
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns null when the file has no version resource or the read fails, so callers must
        /// check before using the properties.
        /// </summary>
        public static VersionInfo GetVersionInfo(string path, bool disable_wow64) {
            // The size and data calls each open their own redirection scope, so both see the same
            // file only when given the same flag.
            UInt32 info_size = GetFileVersionInfoSize(path, disable_wow64);
            if (info_size > 0) {
                Byte[] buffer = new Byte[info_size];
                if (GetFileVersionInfo(path, disable_wow64, buffer)) {
                    return new VersionInfo(buffer);
                }
            }
            return null;
        }

        private static UInt32 GetFileVersionInfoSize(string path, bool disable_wow64) {
            using (new DisableWow64(disable_wow64)) {
                return GetFileVersionInfoSize(path, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Passes the buffer's own length, so the block read can never exceed the array sized by
        /// the previous call.
        /// </summary>
        private static bool GetFileVersionInfo(string path, bool disable_wow64, Byte[] buffer) {
            using (new DisableWow64(disable_wow64)) {
                return GetFileVersionInfo(path, 0U, (uint)buffer.Length, buffer);
            }
        }

        /// <summary>
        /// Returns true if file is in the Windows Resource Protection (WRP, replacement for Windows File Protection) list.
        /// </summary>
        /// <param name="path">Path to check.</param>
        /// <param name="disable_wow64">If true, WOW64 redirector is temporarily disabled during this operation.</param>
        /// <returns>True if file is in WRP list.</returns>
        public static bool IsFileProtected(String path, bool disable_wow64) {
            // The first call happens outside the redirection scope and its result is discarded, so
            // the P/Invoke binding to sfc.dll is set up before redirection is changed.
            if (!_sfc_dll_initialized) {
                SfcIsFileProtected(IntPtr.Zero, path);
                _sfc_dll_initialized = true;
            }
            using (new DisableWow64(disable_wow64)) {
                IntPtr RpcHandle = IntPtr.Zero;
                return SfcIsFileProtected(RpcHandle, path);
            }
        }

        /// <summary>
        /// Queries the executable type of a file through SHGetFileInfo with no info structure; the
        /// raw result is returned without decoding.
        /// </summary>
        public static uint SHGetFileInfoExeType(string path, bool disable_wow64) {
            using (new DisableWow64(disable_wow64)) {
                // FILE_ATTRIBUTE_NOT_CONTENT_INDEXED (0x2000) is passed as uFlags, not as a file
                // attribute.
                return (uint) SHGetFileInfo(path, 0, IntPtr.Zero, 0, FILE_ATTRIBUTE_NOT_CONTENT_INDEXED);
            }
        }


        /// <summary>
        /// Opens Explorer on the folder of the file, with the file selected, as the non-elevated
        /// user. In the native view a 32-bit program on a 64-bit OS starts it without WOW64 file
        /// system redirection.
        /// </summary>
        /// <returns>False if Explorer could not be started.</returns>
        public static bool ShowInExplorer(string path, SystemView view) {
            // Is64Bit(view) decides whether redirection is disabled while Explorer is started.
            using (new DisableWow64(Win.StRegEnum.Is64Bit(view))) {
                return Process.LaunchNonElevated("explorer.exe", "/select," + QuoteForCommandLine(path));
            }
        }

        /// <summary>
        /// Quotes each argument and joins them with single spaces; null or empty input returns
        /// null, not an empty string.
        /// </summary>
        public static string QuoteForCommandLine(string[] arguments) {
            if (arguments == null || arguments.Length == 0) {
                return null;
            }
            // Each argument is appended with a leading space, and Substring(1) then drops the
            // first one, so { "a", "b c" } gives a "b c" with the quote opening at the space, as a
            // b" c".
            string args = "";
            foreach (string arg in arguments) {
                args += " " + QuoteForCommandLine(arg);
            }
            return args.Substring(1);
        }

        /// <summary>
        /// Applies Windows argument escaping: strings with no space, tab or double quote come back
        /// unchanged, and otherwise a quote opens at the first whitespace and closes at the end.
        /// </summary>
        public static string QuoteForCommandLine(string s) {
            if (s.IndexOfAny(new char[] { ' ', '\t', '\"' }) < 0) {
                return s;
            }
            // Sized at twice the input, which covers the worst case where every character gains an
            // escape.
            StringBuilder stringBuilder = new StringBuilder(s.Length * 2);
            bool quoted = false;
            int num = 0;
            char[] array = s.ToCharArray();
            // num counts the backslashes directly before the current character, because they only
            // need doubling when a quote character follows them.
            for (int i = 0; i < array.Length; i++) {
                char c = array[i];
                switch (c) {
                    // At the first whitespace, pending backslashes are doubled before the opening
                    // quote; "a\ b" becomes a\\" b so the parser still yields one literal
                    // backslash.
                    case '\t':
                    case ' ':
                        if (!quoted) {
                            BeginQuote(stringBuilder, ref quoted, ref num);
                        }
                        num = 0;
                        break;
                    // A literal quote gets its preceding backslashes doubled plus one escaping
                    // backslash, so a"b becomes a\"b and a\"b becomes a\\\"b.
                    case '"':
                        DoubleBackslashes(stringBuilder, ref num);
                        stringBuilder.Append('\\');
                        num = 0;
                        break;
                    // Backslashes are copied as they are and only counted, since they are literal
                    // unless a quote follows.
                    case '\\':
                        num++;
                        break;
                    default:
                        num = 0;
                        break;
                }
                // Every input character is copied after any escape written for it, so the output
                // keeps the original order.
                stringBuilder.Append(c); 
            }
            // Trailing backslashes are doubled before the closing quote; "C:\My Dir\" becomes
            // C:\My" Dir\\" so the final backslash does not escape the quote.
            if (quoted) {
                EndQuote(stringBuilder, num);
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Writes the pending backslashes twice and opens the quote; the counter is passed by
        /// reference and ends at zero.
        /// </summary>
        private static void BeginQuote(StringBuilder b, ref bool quoted, ref int n_backslashes) {
            DoubleBackslashes(b, ref n_backslashes);
            b.Append('"');
            quoted = true;

        }
        /// <summary>
        /// Adds one extra backslash for each pending one, which together with the copies already
        /// written doubles them, and resets the count to zero.
        /// </summary>
        private static void DoubleBackslashes(StringBuilder b, ref int n_backslashes) {
            while (n_backslashes > 0) {
                b.Append('\\');
                n_backslashes--;
            }
        }
        /// <summary>
        /// Takes the count by value because nothing reads it after the closing quote.
        /// </summary>
        private static void EndQuote(StringBuilder b, int n_backslashes) {
            DoubleBackslashes(b, ref n_backslashes);
            b.Append('"');
        }
    }
}
