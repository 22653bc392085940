/*
 * Decides whether a file has a valid Authenticode signature through the Windows WinTrust API.
 * CheckFile first asks WinVerifyTrust about a signature embedded in the file. Only when that
 * reports the file unsigned does it hash the file, find a system catalog listing the hash, and
 * verify the file against that catalog. Native structures are filled in managed structs and copied
 * into unmanaged memory by MarshalOut. WinTrustData.Dispose releases them, freeing the nested
 * strings before the block itself.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

using Microsoft.Win32.SafeHandles;

namespace Alvovio.Diag.Framework.WinApi
{
    public class VerifySig
    {
        #region WTD
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            private Int32 StructSize;
            private IntPtr pszFilePath;
            private IntPtr hFile;
            private IntPtr pgKnownSubject;

            public WinTrustFileInfo(string filename)
            {
                // Zeroing the whole struct first leaves hFile and pgKnownSubject null and meets
                // the struct definite-assignment rule before the two fields are set.
                this = new WinTrustFileInfo();
                this.StructSize = Marshal.SizeOf(typeof(WinTrustFileInfo));
                this.pszFilePath = Marshal.StringToHGlobalUni(filename);
            }

            /// <summary>
            /// Copies the struct into a fresh HGlobal block and hands ownership to the caller, who
            /// frees it after Cleanup as WinTrustData.Dispose does; fDeleteOld is false because the
            /// new block holds nothing to release.
            /// </summary>
            internal IntPtr MarshalOut()
            {
                WinTrustData.n_alloc++;
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(this));
                Marshal.StructureToPtr(this, ptr, false);
                return ptr;
            }
            /// <summary>
            /// Reads the marshaled struct back only to find and free the path string; the block
            /// itself stays allocated for the caller to free.
            /// </summary>
            internal static void Cleanup(IntPtr p)
            {
                WinTrustFileInfo s = (WinTrustFileInfo)Marshal.PtrToStructure(p, typeof(WinTrustFileInfo));
                if (s.pszFilePath != IntPtr.Zero)
                    Marshal.FreeHGlobal(s.pszFilePath);
            }
        }


        /// <summary>
        /// Owns the unmanaged block in data.UnionDataPtr and the strings it points to, whether
        /// built from a file path or from catalog info.
        /// </summary>
        private class WinTrustData : IDisposable
        {
            internal static long n_alloc = 0;
            internal static long n_dispose = 0;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct WINTRUST_DATA
            {
                /// <summary>
                /// Field order and sizes must stay as in the native WINTRUST_DATA, since the struct
                /// is passed by reference straight to WinVerifyTrust.
                /// </summary>
                internal Int32 StructSize;
                internal IntPtr PolicyCallbackData;
                internal IntPtr SIPClientData;
                internal WinTrustDataUIChoice UIChoice;
                internal WinTrustDataRevocationChecks RevocationChecks;
                internal WinTrustDataChoice UnionChoice;
                internal IntPtr UnionDataPtr;
                internal WinTrustDataStateAction StateAction;
                internal IntPtr StateData;
                internal IntPtr URLReference;
                internal WinTrustDataProvFlags ProvFlags;
                internal WinTrustDataUIContext UIContext;

                internal WINTRUST_DATA(
                    WinTrustDataChoice union_choice,
                    IntPtr union_ptr
                    )
                {
                    // Defaults give a silent check: no UI, no revocation checks, and StateAction
                    // Ignore, so WinVerifyTrust keeps no state that would need a Close call.
                    this = new WINTRUST_DATA();
                    this.StructSize = Marshal.SizeOf(typeof(WINTRUST_DATA));
                    this.UIChoice = WinTrustDataUIChoice.None;
                    this.RevocationChecks = WinTrustDataRevocationChecks.None;
                    this.StateAction = WinTrustDataStateAction.Ignore;
                    this.ProvFlags = WinTrustDataProvFlags.RevocationCheckChainExcludeRoot;
                    this.UIContext = WinTrustDataUIContext.Execute;
                    this.UnionChoice = union_choice;
                    this.UnionDataPtr = union_ptr;
                }
            }

            public WINTRUST_DATA data;

            private WinTrustData(
                WinTrustDataChoice union_choice,
                IntPtr union_ptr
                )
            {
                this.data = new WINTRUST_DATA(union_choice, union_ptr);
                // DisableMD2andMD4 is added only on OS version 6.1 with a service pack or newer:
                // 6.1 with ServicePack "Service Pack 1" qualifies, 6.1 with an empty ServicePack
                // does not, and 6.2 or 10.0 qualify through the first two tests.
                if (System.Environment.OSVersion.Version.Major > 6 ||
                    System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor > 1 ||
                    System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 1 && !System.String.IsNullOrEmpty(System.Environment.OSVersion.ServicePack))
                {
                    this.data.ProvFlags |= WinTrustDataProvFlags.DisableMD2andMD4;
                }
            }

            public WinTrustData(string _fileName) : this(WinTrustDataChoice.File, new WinTrustFileInfo(_fileName).MarshalOut()) { }

            internal WinTrustData(WintrustCatalogInfo wci) :
                this(WinTrustDataChoice.Catalog, wci.MarshalOut())
            {
                // This body runs after the chained constructor, so ProvFlags = 0 also clears any
                // DisableMD2andMD4 flag added there. StateAction Verify makes WinVerifyTrust keep
                // state in StateData, which CheckCatalogInfo closes with a second call.
                this.data.StateAction = WinTrustDataStateAction.Verify;
                this.data.RevocationChecks = WinTrustDataRevocationChecks.WholeChain;
                this.data.ProvFlags = 0;
                this.data.URLReference = IntPtr.Zero;
                this.data.PolicyCallbackData = IntPtr.Zero;
                this.data.SIPClientData = IntPtr.Zero;
                this.data.StateData = IntPtr.Zero;
            }

            /// <summary>
            /// Lets Dispose run from the finalizer for an instance that is never disposed, as the
            /// one in VerifyEmbeddedSignature.
            /// </summary>
            ~WinTrustData()
            {
                Dispose();
            }

            #region helper methods

            internal static IntPtr AllocString(string s)
            {
                // A null string costs no allocation, and Deallocate skips the resulting zero
                // pointer, so the two counters stay paired for optional strings.
                if (s == null) return IntPtr.Zero;

                n_alloc++;
                return Marshal.StringToHGlobalUni(s);
            }

            internal static void Deallocate(IntPtr p)
            {
                if (p != IntPtr.Zero)
                {
                    n_dispose++;
                    Marshal.FreeHGlobal(p);
                }
            }
            #endregion helper methods

            #region IDisposable Members
            public void Dispose()
            {
                if (this.data.UnionDataPtr != IntPtr.Zero)
                {
                    // The nested strings are freed first because Cleanup reads their pointers out
                    // of the block, which must still be allocated at that point.
                    switch (this.data.UnionChoice)
                    {
                        case WinTrustDataChoice.File:
                            WinTrustFileInfo.Cleanup(this.data.UnionDataPtr);
                            break;
                        case WinTrustDataChoice.Catalog:
                            WintrustCatalogInfo.Cleanup(this.data.UnionDataPtr);
                            break;
                    }

                    n_dispose++;
                    Marshal.FreeHGlobal(this.data.UnionDataPtr);
                    // Zeroing the pointer turns any later call, such as the finalizer's after an
                    // explicit Dispose, into a no-op, so nothing is freed twice.
                    this.data.UnionDataPtr = IntPtr.Zero;
                }
            }
            #endregion IDisposable Members
        }

        #endregion WTD

        #region WTI

        internal sealed class WinTrust
        {
            /// <summary>
            /// Action GUID for the generic Authenticode verify policy, used for embedded
            /// signatures; catalog checks use DRIVER_ACTION_VERIFY instead.
            /// </summary>
            private const string WINTRUST_ACTION_GENERIC_VERIFY_V2 = "{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}";

            [DllImport("wintrust.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
            private static extern WinVerifyTrustResult WinVerifyTrust(
                    [In] IntPtr hwnd,
                    [MarshalAs(UnmanagedType.LPStruct)][In] Guid pgActionID,
                    [In] ref WinTrustData.WINTRUST_DATA pWVTData
                    );

            /// <summary>
            /// The value -1 is passed both as the window handle to WinVerifyTrust, where it means
            /// no interactive user, and as hMemberFile, meaning no open handle is supplied.
            /// </summary>
            internal static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

            private WinTrust()
            {
            }

            public static SigStatusType VerifyEmbeddedSignature(string fileName)
            {
                WinTrustData d = new WinTrustData(fileName);

                Guid action_id = new Guid(WINTRUST_ACTION_GENERIC_VERIFY_V2);

                WinVerifyTrustResult res = WinVerifyTrust(INVALID_HANDLE_VALUE, action_id, ref d.data);
                // Any result other than Success or FileNotSigned, such as an expired or untrusted
                // certificate, becomes Invalid; CheckFile relies on NotSigned alone to fall
                // through to the catalog lookup.
                switch (res)
                {
                    case WinVerifyTrustResult.Success:
                        return SigStatusType.Valid;

                    case WinVerifyTrustResult.FileNotSigned:
                        return SigStatusType.NotSigned;

                    default:
                        return SigStatusType.Invalid;
                }
            }
        }

        #endregion WTI

        #region CAT

        /// <summary>
        /// Mirrors the native WINTRUST_CATALOG_INFO; its three string pointers come from
        /// AllocString and are released by Cleanup through Deallocate.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WintrustCatalogInfo
        {
            internal Int32 cbStructSize;
            internal Int32 CatalogVersion;
            internal IntPtr pCatalogFilePath;
            internal IntPtr pMemberTag;
            internal IntPtr pMemberFilePath;
            internal IntPtr hMemberFile;
            internal IntPtr pCalculatedFileHash;
            internal int CalculatedFileHashSize; //DWORD
            internal IntPtr CatalogContext;

            internal WintrustCatalogInfo(
                string catalogFile,
                string memberFilePath,
                string hash
                )
            {
                this = new WintrustCatalogInfo();
                this.cbStructSize = Marshal.SizeOf(typeof(WintrustCatalogInfo));
                this.hMemberFile = VerifySig.WinTrust.INVALID_HANDLE_VALUE;
                this.pCatalogFilePath = VerifySig.WinTrustData.AllocString(catalogFile);
                this.pMemberFilePath = VerifySig.WinTrustData.AllocString(memberFilePath);
                this.pMemberTag = VerifySig.WinTrustData.AllocString(hash);
                this.pCalculatedFileHash = IntPtr.Zero;
                this.CalculatedFileHashSize = 0;
                this.CatalogContext = IntPtr.Zero;
            }
            internal IntPtr MarshalOut()
            {
                WinTrustData.n_alloc++;
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(this));
                Marshal.StructureToPtr(this, ptr, false);
                return ptr;
            }
            internal static void Cleanup(IntPtr p)
            {
                WintrustCatalogInfo s = (WintrustCatalogInfo)Marshal.PtrToStructure(p, typeof(WintrustCatalogInfo));
                WinTrustData.Deallocate(s.pCatalogFilePath);
                WinTrustData.Deallocate(s.pMemberFilePath);
                WinTrustData.Deallocate(s.pMemberTag);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CatalogFileInfo
        {
            /// <summary>
            /// The caller must set cbStructSize, as CheckCatalogInfo does, before
            /// CryptCATCatalogInfoFromContext fills CatalogFile.
            /// </summary>
            internal Int32 cbStructSize;
            // Wide-char string array of 260 characters
            [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.I2, SizeConst = 260)]
            internal char[] CatalogFile;
        }
        #endregion CAT

        public static long n_alloc
        {
            get
            {
                return WinTrustData.n_alloc;
            }
        }
        public static long n_dispose
        {
            get
            {
                return WinTrustData.n_dispose;
            }
        }

        public static SigStatusType CheckFile(string filename)
        {
            try
            {
                SigStatusType embedded = WinTrust.VerifyEmbeddedSignature(filename);
                // Only a NotSigned result leads to the catalog check, whose own failures come back
                // as LibraryError rather than as exceptions.
                if (embedded == SigStatusType.NotSigned)
                    return CheckFileFromCat(filename);

                return embedded;
            }
            catch (Exception ex)
            {
                // An exception from the embedded check is shown in a message box with its stack
                // trace, then thrown on to the caller.
                System.Windows.Forms.MessageBox.Show(ex.StackTrace);
                throw ex;
            }
        }

		#region HX
		//Gets the hash bytes of a file.  Returns NULL if file could not be read.
		private static byte[] CalcHashFromFile(string filename)
		{
            // The handle is wrapped in a SafeFileHandle that owns it, so the file is closed on
            // every return path, including the early null returns.
            IntPtr fh = FileSystem.OpenFileForReading(filename, false);
            using (Microsoft.Win32.SafeHandles.SafeFileHandle safeCrlHandle = new Microsoft.Win32.SafeHandles.SafeFileHandle(fh, true))
            {
                if (safeCrlHandle.IsInvalid)
                        return null;

			    byte[] buffer = new byte[100];
			    // dwHashSize goes in as the buffer capacity, 100, and comes back as the hash
			    // length, for example 20 for a SHA-1 hash; a hash needing more than 100 bytes
			    // makes the call fail and the method return null.
			    int dwHashSize = buffer.Length;
			    bool success = CryptCATAdminCalcHashFromFileHandle(fh, ref dwHashSize, buffer, 0);
			    if (!success)
					    return null;

			    // Really copy the final hash to the array of the right size for return:
			    byte[] hash = new byte[dwHashSize];
			    System.Array.Copy(buffer, hash, dwHashSize);
			    return hash;
            }
		}

		//Gets a CatalogAdmin context, must be released at the end
		private static SafeHCatAdmin AcquireContext()
		{
			// The admin context is tied to the driver-verify action GUID, the same one later
			// passed to WinVerifyTrust for the catalog check; a failed acquisition returns null,
			// which CheckFileFromCat turns into LibraryError.
			Guid gDriverActionVerify = new Guid(DRIVER_ACTION_VERIFY);
			
			IntPtr hhctx = IntPtr.Zero;
			if (!CryptCATAdminAcquireContext(out hhctx, ref gDriverActionVerify, 0))
					return null;

            return new SafeHCatAdmin(hhctx, true);
		}

		//Gets a catalog,  must be released at the end
		private static SafeHCatInfo EnumCatalogFromHash(SafeHCatAdmin hCatAdmin, byte[] bHash)
		{
		    IntPtr hCatAdmin_unsafe = hCatAdmin.DangerousGetHandle(); //ok to call DangerousGetHandle on hCatAdmin as it will be disposed after this method has returned.
			// A zero hPrevCatInfo starts the enumeration, so only the first catalog listing the
			// hash is checked; the raw admin handle goes into SafeHCatInfo along with the catalog
			// handle.
			return new SafeHCatInfo(
					hCatAdmin_unsafe,
					CryptCATAdminEnumCatalogFromHash(hCatAdmin_unsafe, bHash, bHash.Length, 0, IntPtr.Zero),
					true
					); 
		}

        /// <summary>
        /// Returns Valid only when WinVerifyTrust returns Success for the file as a member of the
        /// catalog; a failed path lookup gives LibraryError and every other verify result gives
        /// Invalid.
        /// </summary>
        private static SigStatusType CheckCatalogInfo(SafeHCatInfo hCatInfo, string filename, byte[] hash)
        {
			CatalogFileInfo cfi = new CatalogFileInfo();
            cfi.cbStructSize = Marshal.SizeOf(cfi);
			if (!CryptCATCatalogInfoFromContext(hCatInfo.DangerousGetHandle(), ref cfi, 0))  //ok to call DangerousGetHandle on hCatInfo, as long as no one disposes of hCatInfo
                    return SigStatusType.LibraryError;

            // new string keeps the NUL padding of the 260-char buffer, and the native side reads
            // the path only up to the first NUL. The hash bytes 0x0A, 0xFF become the tag 0AFF,
            // since BitConverter.ToString gives 0A-FF and the dashes are dropped.
            WintrustCatalogInfo wci = new WintrustCatalogInfo(
                new string(cfi.CatalogFile),
                filename,
                BitConverter.ToString(hash).Replace("-", "")
                );
            wci.cbStructSize = Marshal.SizeOf(wci);
            using (WinTrustData d = new WinTrustData(wci))
            {
                Guid gDriverActionVerify = new Guid(DRIVER_ACTION_VERIFY);
                WinVerifyTrustResult res = WinVerifyTrust(WinTrust.INVALID_HANDLE_VALUE, ref gDriverActionVerify, ref d.data);
                // Because StateAction was Verify, a set StateData is released by a second call
                // with Close before d is disposed; that call's result is ignored and res alone
                // decides the outcome.
                if(d.data.StateData != IntPtr.Zero)
                {
		            d.data.StateAction = WinTrustDataStateAction.Close;
		            WinVerifyTrust(WinTrust.INVALID_HANDLE_VALUE, ref gDriverActionVerify, ref d.data);
                }
                if (res == WinVerifyTrustResult.Success)
                        return SigStatusType.Valid;

                return SigStatusType.Invalid;
            }
        }

		#region Catalog
		//This method finds the hash of the file in some catalog if available and returns validity of that file
		private static SigStatusType CheckFileFromCat(string filename)
		{
			try
			{
				//Get the file hash.
				byte[] fileHash = CalcHashFromFile(filename);
				if(fileHash == null)
					return SigStatusType.LibraryError;

				//The context must be released at the end of the operation
				using (SafeHCatAdmin hCatAdmin = AcquireContext())
				{
					// A null or invalid context means the lookup cannot run at all, which counts
					// as a library error, not as a missing signature.
					if(hCatAdmin == null || hCatAdmin.IsInvalid)
						return SigStatusType.LibraryError;

					//Pass the hash to a new cat info and find title info
					using (SafeHCatInfo hCatInfo = EnumCatalogFromHash(hCatAdmin, fileHash))
					{
						// No catalog listing the hash, after the embedded check already found no
						// signature, makes NotSigned the final answer.
						if(hCatInfo == null || hCatInfo.IsInvalid)
							return SigStatusType.NotSigned;
						else
							return CheckCatalogInfo(hCatInfo, filename, fileHash);
					}
				}
			}
			catch
			{
				// Every exception in this chain becomes LibraryError, so none reaches the message
				// box in CheckFile.
				return SigStatusType.LibraryError;
			}
		}
		#endregion Catalog
		#endregion HX

		#region external functions
		#region Catalog

		[DllImport("wintrust.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern WinVerifyTrustResult WinVerifyTrust(
				[In] IntPtr hwnd,
				[In] ref Guid pgActionID,
				[In] ref WinTrustData.WINTRUST_DATA pWVTData
				);

		// Hash calculation
		[DllImport("wintrust.dll", SetLastError = true)]
		private static extern bool CryptCATAdminCalcHashFromFileHandle
		(
			[In] IntPtr hFile,
			ref int HashSize,
			[In] byte[] Hash,
			[In] int Flags
		); 

		[DllImport("wintrust.dll", SetLastError = true)]
		private static extern bool CryptCATAdminAcquireContext(
		out IntPtr hCatAdmin,
		[In] ref Guid pgActionID,
		[In] int Flags);

		[DllImport("wintrust.dll", SetLastError = true)]
		private static extern IntPtr CryptCATAdminEnumCatalogFromHash(
		[In] IntPtr hCatAdmin,
		[In] byte[] Hash,
		[In] int HashSize,
		[In] int Flags,
		[In] IntPtr hPrevCatInfo);

		[DllImport("wintrust.dll", SetLastError = true)]
		private static extern bool CryptCATCatalogInfoFromContext(
		[In] IntPtr hCatInfo,
		ref CatalogFileInfo CatInfo,
		[In] int Flags);														
		#endregion Catalog
		#endregion external functions

		#region internal members
		#region Catalog
		//specifies the type of action on a catalog. 
		private const string DRIVER_ACTION_VERIFY = "{F750E6C3-38EE-11D1-85E5-00C04FC295EE}";
		#endregion Catalog
		#endregion internal members

		#region constants
		#region WinTrust
		// http://msdn.microsoft.com/en-us/library/windows/desktop/aa386329(v=vs.85).aspx
		private enum WinTrustDataUIChoice : uint
		{
			All = 1,
			None = 2,
			NoBad = 3,
			NoGood = 4
		}

		// http://msdn.microsoft.com/en-us/library/windows/desktop/aa387757(v=vs.85).aspx
		[Flags]
		private enum WinTrustDataProvFlags : uint
		{
			UseIe4TrustFlag = 0x00000001,
			NoIe4ChainFlag = 0x00000002,
			NoPolicyUsageFlag = 0x00000004,
			RevocationCheckNone = 0x00000010,
			RevocationCheckEndCert = 0x00000020,
			RevocationCheckChain = 0x00000040,
			RevocationCheckChainExcludeRoot = 0x00000080,
			SaferFlag = 0x00000100,
			HashOnlyFlag = 0x00000200,
			UseDefaultOsverCheck = 0x00000400,
			LifetimeSigningFlag = 0x00000800,
			CacheOnlyUrlRetrieval = 0x00001000,
			DisableMD2andMD4 = 0x00002000
		}

		// http://msdn.microsoft.com/en-us/library/windows/desktop/aa386325(v=vs.85).aspx
		private enum WinTrustDataChoice : uint
		{
			File = 1,
			/// <summary>
			/// Implicit values follow File: Catalog is 2, Blob 3, Signer 4 and Certificate 5,
			/// matching the native union selector.
			/// </summary>
			Catalog,
			Blob,
			Signer,
			Certificate
		}

		// http://msdn.microsoft.com/en-us/library/windows/desktop/aa386324(v=vs.85).aspx
		private enum WinTrustDataStateAction : uint
		{
			Ignore = 0x00000000,
			Verify = 0x00000001,
			Close = 0x00000002,
			AutoCache = 0x00000003,
			AutoCacheFlush = 0x00000004
		}


		// http://msdn.microsoft.com/en-us/library/windows/desktop/aa386327(v=vs.85).aspx
		private enum WinTrustDataRevocationChecks : uint
		{
			None = 0x00000000,
			WholeChain = 0x00000001
		}

		// http://msdn.microsoft.com/en-us/library/windows/desktop/aa386307(v=vs.85).aspx
		private enum WinTrustDataUIContext : uint
		{
			Execute = 0,
			Install = 1
		}
		#endregion WinTrust

		/// <summary>
		/// Values are HRESULTs read as uint; results outside this list are still returned and fall
		/// into the default branches, which report Invalid.
		/// </summary>
		private enum WinVerifyTrustResult : uint
		{
			Success = 0x00000000,
			ProviderUnknown = 0x800B0001,
			ActionUnknown = 0x800B0002,
			SubjectFormUnknown = 0x800B0003,
			SubjectNotTrusted = 0x800B0004,
			FileNotSigned = 0x800B0100,
			SubjectExplicitlyDistrusted = 0x800B0111,
			SignatureOrFileCorrupt = 0x80096010,
			SubjectCertExpired = 0x800b0101,
			SubjectCertificateRevoked = 0x08001018
		}
		#endregion constants
	}
}
