using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.Win.SMR
{
	// The interfaces of the engine objects, method by method in vtable order. Native methods
	// return an SmrReturnCode and give results through out parameters; the wrappers below
	// throw on failure codes and return the results. Strings go in as LPWSTR; strings coming
	// back are engine string objects (SmrString).

	/// <summary>
	/// IID.Stream: a stream of bytes with a size and a position.
	/// </summary>
	public class VStream : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetInt64Fn(IntPtr inst, out Int64 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetInt64Fn(IntPtr inst, Int64 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode WriteFn(IntPtr inst, [In] Byte[] data, Int32 n_bytes);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode ReadFn(IntPtr inst, [Out] Byte[] data, Int32 n_bytes, out Int32 n_read);

		internal override Int32 SlotCount { get { return 6; } }

		public Int64 GetSize(IntPtr inst)
		{
			Int64 size;
			Check(Slot<GetInt64Fn>(0)(inst, out size));
			return size;
		}

		public void SetSize(IntPtr inst, Int64 size)
		{ Check(Slot<SetInt64Fn>(1)(inst, size)); }

		public Int64 GetPosition(IntPtr inst)
		{
			Int64 position;
			Check(Slot<GetInt64Fn>(2)(inst, out position));
			return position;
		}

		public void SetPosition(IntPtr inst, Int64 position)
		{ Check(Slot<SetInt64Fn>(3)(inst, position)); }

		public void Write(IntPtr inst, Byte[] data, Int32 n_bytes)
		{ Check(Slot<WriteFn>(4)(inst, data, n_bytes)); }

		/// <returns>The number of bytes read; zero at the end of the stream.</returns>
		public Int32 Read(IntPtr inst, Byte[] data, Int32 n_bytes)
		{
			Int32 n_read;
			Check(Slot<ReadFn>(5)(inst, data, n_bytes, out n_read));
			return n_read;
		}
	}

	/// <summary>
	/// IID.FileStream: a stream over a file; its methods follow those of VStream.
	/// </summary>
	public class VFileStream : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetFileFn(IntPtr inst, IntPtr file_handle);

		internal override Int32 SlotCount { get { return 1; } }

		public void SetFile(IntPtr inst, IntPtr file_handle)
		{ Check(Slot<SetFileFn>(0)(inst, file_handle)); }
	}

	/// <summary>
	/// IID.Digest: hashes of a buffer.
	/// </summary>
	public class VDigest : VTable
	{
		/// <summary>
		/// With a null hash buffer, only the size of the hash is returned.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetHashFn(IntPtr inst, DigestAlgorithm alg, [In] Byte[] buffer, Int32 n_bytes, [Out] Byte[] hash, ref Int32 hash_size);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetHashStringFn(IntPtr inst, DigestAlgorithm alg, [In] Byte[] buffer, Int32 n_bytes, out IntPtr hash_string);

		internal override Int32 SlotCount { get { return 2; } }

		public Byte[] GetHash(IntPtr inst, DigestAlgorithm alg, Byte[] buffer, Int32 n_bytes)
		{
			GetHashFn get_hash = Slot<GetHashFn>(0);
			Int32 hash_size = 0;
			Check(get_hash(inst, alg, buffer, n_bytes, null, ref hash_size));
			Byte[] hash = new Byte[hash_size];
			Check(get_hash(inst, alg, buffer, n_bytes, hash, ref hash_size));
			return hash;
		}

		/// <returns>An engine string object (SmrString).</returns>
		public IntPtr GetHashString(IntPtr inst, DigestAlgorithm alg, Byte[] buffer, Int32 n_bytes)
		{
			IntPtr hash_string;
			Check(Slot<GetHashStringFn>(1)(inst, alg, buffer, n_bytes, out hash_string));
			return hash_string;
		}
	}

	/// <summary>
	/// IID.ProxyConfiguration: how the engine reaches the internet.
	/// </summary>
	public class VProxyConfiguration : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode SetProxyAutoConfigFn(IntPtr inst, [MarshalAs(UnmanagedType.Bool)] Boolean auto_detect_enabled, String autoconfig_url);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode SetProxyInformationFn(IntPtr inst, ProxyType access_type, String proxy, String proxy_bypass);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode SetProxyCredentialsFn(IntPtr inst, String username, String password);

		internal override Int32 SlotCount { get { return 3; } }

		public void SetProxyAutoConfig(IntPtr inst, Boolean auto_detect_enabled, String autoconfig_url)
		{ Check(Slot<SetProxyAutoConfigFn>(0)(inst, auto_detect_enabled, autoconfig_url)); }

		public void SetProxyInformation(IntPtr inst, ProxyType access_type, String proxy, String proxy_bypass)
		{ Check(Slot<SetProxyInformationFn>(1)(inst, access_type, proxy, proxy_bypass)); }

		public void SetProxyCredentials(IntPtr inst, String username, String password)
		{ Check(Slot<SetProxyCredentialsFn>(2)(inst, username, password)); }
	}

	/// <summary>
	/// IID.HTTPDownload: HTTP transfers to and from streams.
	/// </summary>
	public class VHTTPDownload : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode SetStringFn(IntPtr inst, String value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetObjectFn(IntPtr inst, IntPtr obj);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode DownloadFn(IntPtr inst, String uri, IntPtr output_stream, NetworkResiliencyEffort how_hard_to_try);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode UploadFn(IntPtr inst, String uri, String verb, String headers, IntPtr input_stream, IntPtr output_stream, NetworkResiliencyEffort how_hard_to_try);

		internal override Int32 SlotCount { get { return 4; } }

		public void SetUserAgent(IntPtr inst, String user_agent)
		{ Check(Slot<SetStringFn>(0)(inst, user_agent)); }

		public void SetProxyInformation(IntPtr inst, IntPtr proxy_configuration)
		{ Check(Slot<SetObjectFn>(1)(inst, proxy_configuration)); }

		public void Download(IntPtr inst, String uri, IntPtr output_stream, NetworkResiliencyEffort how_hard_to_try)
		{ Check(Slot<DownloadFn>(2)(inst, uri, output_stream, how_hard_to_try)); }

		public void Upload(IntPtr inst, String uri, String verb, String headers, IntPtr input_stream, IntPtr output_stream, NetworkResiliencyEffort how_hard_to_try)
		{ Check(Slot<UploadFn>(3)(inst, uri, verb, headers, input_stream, output_stream, how_hard_to_try)); }
	}

	/// <summary>
	/// IID.ReputationQuery: asks the reputation server about files.
	/// </summary>
	public class VReputationQuery : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode BeginQueryFn(IntPtr inst, String cat, String reputation_server, String user_agent, IntPtr proxy_configuration);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetObjectFn(IntPtr inst, IntPtr obj);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode InstFn(IntPtr inst);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode WaitFn(IntPtr inst, UInt32 timeout_ms);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetResultFn(IntPtr inst, [In] Byte[] sha256_hash, Int32 hash_size, UInt32 timeout_ms, out IntPtr result);

		internal override Int32 SlotCount { get { return 6; } }

		public void BeginQuery(IntPtr inst, String cat, String reputation_server, String user_agent, IntPtr proxy_configuration)
		{ Check(Slot<BeginQueryFn>(0)(inst, cat, reputation_server, user_agent, proxy_configuration)); }

		public void AddToQueryCollection(IntPtr inst, IntPtr file_info)
		{ Check(Slot<SetObjectFn>(1)(inst, file_info)); }

		public void AddToQueryFileTarget(IntPtr inst, IntPtr file_target)
		{ Check(Slot<SetObjectFn>(2)(inst, file_target)); }

		public void SubmitQuery(IntPtr inst)
		{ Check(Slot<InstFn>(3)(inst)); }

		public void WaitForResults(IntPtr inst, UInt32 timeout_ms)
		{ Check(Slot<WaitFn>(4)(inst, timeout_ms)); }

		/// <returns>An engine collection (SmrCollection) with the reputation of the file.</returns>
		public IntPtr GetResult(IntPtr inst, Byte[] sha256_hash, UInt32 timeout_ms)
		{
			IntPtr result;
			Check(Slot<GetResultFn>(5)(inst, sha256_hash, sha256_hash.Length, timeout_ms, out result));
			return result;
		}
	}

	/// <summary>
	/// IID.SubmissionControl: what may be submitted to the submission servers.
	/// </summary>
	public class VSubmissionControl : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode SetStringFn(IntPtr inst, String value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode SetStringsFn(IntPtr inst, String name, String version);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode SetUpdateURLFn(IntPtr inst, String uri, IntPtr proxy_configuration, [MarshalAs(UnmanagedType.Bool)] Boolean validate_package);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetObjectFn(IntPtr inst, IntPtr obj);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetStringFn(IntPtr inst, out IntPtr value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode GetBoolOfTypeFn(IntPtr inst, String submission_type, [MarshalAs(UnmanagedType.Bool)] out Boolean value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode GetUInt32OfTypeFn(IntPtr inst, String submission_type, out UInt32 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode GetStringOfTypeFn(IntPtr inst, String submission_type, out IntPtr value);

		internal override Int32 SlotCount { get { return 13; } }

		public void SetUserAgent(IntPtr inst, String user_agent)
		{ Check(Slot<SetStringFn>(0)(inst, user_agent)); }

		public void SetProductInfo(IntPtr inst, String name, String version)
		{ Check(Slot<SetStringsFn>(1)(inst, name, version)); }

		public void SetComponentInfo(IntPtr inst, String name, String version)
		{ Check(Slot<SetStringsFn>(2)(inst, name, version)); }

		public void SetUpdateURL(IntPtr inst, String uri, IntPtr proxy_configuration, Boolean validate_package)
		{ Check(Slot<SetUpdateURLFn>(3)(inst, uri, proxy_configuration, validate_package)); }

		public void SetTempPath(IntPtr inst, String temp_path)
		{ Check(Slot<SetStringFn>(4)(inst, temp_path)); }

		/// <returns>S_False if the type was added before.</returns>
		public SmrReturnCode AddSubmissionType(IntPtr inst, String submission_type)
		{ return Check(Slot<SetStringFn>(5)(inst, submission_type)); }

		public void LoadSCD(IntPtr inst, IntPtr xml_stream)
		{ Check(Slot<SetObjectFn>(6)(inst, xml_stream)); }

		/// <returns>An engine string object (SmrString).</returns>
		public IntPtr GetSCDSequence(IntPtr inst)
		{
			IntPtr sequence;
			Check(Slot<GetStringFn>(7)(inst, out sequence));
			return sequence;
		}

		public Boolean IsSubmissionEnabled(IntPtr inst, String submission_type)
		{
			Boolean enabled;
			Check(Slot<GetBoolOfTypeFn>(8)(inst, submission_type, out enabled));
			return enabled;
		}

		public Boolean ShouldSubmitNextItem(IntPtr inst, String submission_type)
		{
			Boolean submit;
			Check(Slot<GetBoolOfTypeFn>(9)(inst, submission_type, out submit));
			return submit;
		}

		public UInt32 GetMaxHeaderSize(IntPtr inst, String submission_type)
		{
			UInt32 size;
			Check(Slot<GetUInt32OfTypeFn>(10)(inst, submission_type, out size));
			return size;
		}

		public UInt32 GetMaxFileSize(IntPtr inst, String submission_type)
		{
			UInt32 size;
			Check(Slot<GetUInt32OfTypeFn>(11)(inst, submission_type, out size));
			return size;
		}

		/// <returns>An engine string object (SmrString).</returns>
		public IntPtr GetSubmissionServerInfo(IntPtr inst, String submission_type)
		{
			IntPtr info;
			Check(Slot<GetStringOfTypeFn>(12)(inst, submission_type, out info));
			return info;
		}
	}

	/// <summary>
	/// The interface of a submission made by VSubmitData.CreateSubmission.
	/// </summary>
	public class VSubmissionInfo : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode AddHeaderFn(IntPtr inst, String header_name, String header_value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetObjectFn(IntPtr inst, IntPtr obj);

		internal override Int32 SlotCount { get { return 2; } }

		public void AddHeader(IntPtr inst, String header_name, String header_value)
		{ Check(Slot<AddHeaderFn>(0)(inst, header_name, header_value)); }

		public void SetData(IntPtr inst, IntPtr input_stream)
		{ Check(Slot<SetObjectFn>(1)(inst, input_stream)); }
	}

	/// <summary>
	/// IID.SubmitData: creates and sends submissions.
	/// </summary>
	public class VSubmitData : VTable
	{
		/// <summary>
		/// With a null key buffer, only the size of the key is returned.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode ObfuscateFn(IntPtr inst, IntPtr input_stream, IntPtr output_stream, [Out] Byte[] key, ref Int32 key_size);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetObjectsFn(IntPtr inst, IntPtr obj1, IntPtr obj2);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode CreateSubmissionFn(IntPtr inst, String submission_type, out IntPtr submission_info);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetObjectFn(IntPtr inst, IntPtr obj);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode WaitFn(IntPtr inst, UInt32 timeout_ms);

		internal override Int32 SlotCount { get { return 6; } }

		/// <summary>
		/// Copies the input stream to the output stream obfuscated.
		/// </summary>
		/// <returns>The key of the obfuscation.</returns>
		public Byte[] ObfuscateForSubmission(IntPtr inst, IntPtr input_stream, IntPtr output_stream)
		{
			ObfuscateFn obfuscate = Slot<ObfuscateFn>(0);
			Int32 key_size = 0;
			Check(obfuscate(inst, input_stream, output_stream, null, ref key_size));
			Byte[] key = new Byte[key_size];
			Check(obfuscate(inst, input_stream, output_stream, key, ref key_size));
			return key;
		}

		public void Initialize(IntPtr inst, IntPtr submission_control, IntPtr proxy_configuration)
		{ Check(Slot<SetObjectsFn>(1)(inst, submission_control, proxy_configuration)); }

		/// <returns>A new submission (SmrSubmissionInfo).</returns>
		public IntPtr CreateSubmission(IntPtr inst, String submission_type)
		{
			IntPtr submission_info;
			Check(Slot<CreateSubmissionFn>(2)(inst, submission_type, out submission_info));
			return submission_info;
		}

		/// <returns>S_False if the submission was not sent.</returns>
		public SmrReturnCode Submit(IntPtr inst, IntPtr submission_info)
		{ return Check(Slot<SetObjectFn>(3)(inst, submission_info)); }

		public void SubmitAsync(IntPtr inst, IntPtr submission_info)
		{ Check(Slot<SetObjectFn>(4)(inst, submission_info)); }

		public void WaitForAsyncOps(IntPtr inst, UInt32 timeout_ms)
		{ Check(Slot<WaitFn>(5)(inst, timeout_ms)); }
	}

	/// <summary>
	/// IID.Collection: values by integer key.
	/// </summary>
	public class VCollection : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode SetStringFn(IntPtr inst, Int32 key, String value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetBoolFn(IntPtr inst, Int32 key, [MarshalAs(UnmanagedType.Bool)] Boolean value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetInt32Fn(IntPtr inst, Int32 key, Int32 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetPointerFn(IntPtr inst, Int32 key, IntPtr value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetInt32Fn(IntPtr inst, Int32 key, out Int32 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetInt64Fn(IntPtr inst, Int32 key, out Int64 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetBoolFn(IntPtr inst, Int32 key, [MarshalAs(UnmanagedType.Bool)] out Boolean value);

		internal override Int32 SlotCount { get { return 8; } }

		public void SetString(IntPtr inst, Int32 key, String value)
		{ Check(Slot<SetStringFn>(0)(inst, key, value)); }

		public void SetBool(IntPtr inst, Int32 key, Boolean value)
		{ Check(Slot<SetBoolFn>(1)(inst, key, value)); }

		public void SetInt32(IntPtr inst, Int32 key, Int32 value)
		{ Check(Slot<SetInt32Fn>(2)(inst, key, value)); }

		/// <summary>
		/// Stores a plain pointer, such as a callback function.
		/// </summary>
		public void SetPointer(IntPtr inst, Int32 key, IntPtr value)
		{ Check(Slot<SetPointerFn>(3)(inst, key, value)); }

		/// <summary>
		/// Stores an engine object; the collection takes its own reference.
		/// </summary>
		public void SetObject(IntPtr inst, Int32 key, IntPtr obj)
		{ Check(Slot<SetPointerFn>(4)(inst, key, obj)); }

		/// <returns>S_False if there is no such key.</returns>
		public SmrReturnCode GetInt32(IntPtr inst, Int32 key, out Int32 value)
		{ return Check(Slot<GetInt32Fn>(5)(inst, key, out value)); }

		/// <returns>S_False if there is no such key.</returns>
		public SmrReturnCode GetInt64(IntPtr inst, Int32 key, out Int64 value)
		{ return Check(Slot<GetInt64Fn>(6)(inst, key, out value)); }

		/// <returns>S_False if there is no such key.</returns>
		public SmrReturnCode GetBool(IntPtr inst, Int32 key, out Boolean value)
		{ return Check(Slot<GetBoolFn>(7)(inst, key, out value)); }
	}

	/// <summary>
	/// The interface of an engine string.
	/// </summary>
	public class VString : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetBufferFn(IntPtr inst, out IntPtr buffer);

		internal override Int32 SlotCount { get { return 1; } }

		/// <returns>The null-terminated UTF-16 text, owned by the string object.</returns>
		public IntPtr GetBuffer(IntPtr inst)
		{
			IntPtr buffer;
			Check(Slot<GetBufferFn>(0)(inst, out buffer));
			return buffer;
		}
	}

	/// <summary>
	/// The interface of a file a scan found (SmrProgram.AsFileTarget).
	/// </summary>
	public class VFileTarget : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetObjectFn(IntPtr inst, out IntPtr obj);
		/// <summary>
		/// With a null hash buffer, only the size of the hash is returned.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetFileHashFn(IntPtr inst, HashAlgorithm alg, [Out] Byte[] hash, ref Int32 hash_size);

		internal override Int32 SlotCount { get { return 3; } }

		/// <returns>An engine string.</returns>
		public IntPtr GetFileSystemPath(IntPtr inst)
		{
			IntPtr path;
			Check(Slot<GetObjectFn>(0)(inst, out path));
			return path;
		}

		public Byte[] GetFileHash(IntPtr inst, HashAlgorithm alg)
		{
			GetFileHashFn get_hash = Slot<GetFileHashFn>(1);
			Int32 hash_size = 0;
			Check(get_hash(inst, alg, null, ref hash_size));
			Byte[] hash = new Byte[hash_size];
			Check(get_hash(inst, alg, hash, ref hash_size));
			return hash;
		}

		/// <returns>An engine collection (SmrCollection) with the reputation of the file.</returns>
		public IntPtr GetReputationInformation(IntPtr inst)
		{
			IntPtr result;
			Check(Slot<GetObjectFn>(2)(inst, out result));
			return result;
		}
	}
}
