/*
 * Managed wrappers over the native SMR object model. SmrConfiguration and SmrFileInfo check their
 * plain properties and flatten them into SmrCollection slots, numbered by a private Key enum in
 * each class. SmrReputation reads such a collection back into properties. Each SymBase subclass
 * keeps a typed CSymBase in a private _obj field and forwards every call through its vtable, with
 * Instance as the first argument. Native strings and collections are wrapped in a using block and
 * turned into managed values, so they are disposed before the method returns. Optional wrapper
 * arguments are passed as IntPtr.Zero when null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Framework.Win.SMR
{
	/// <summary>
	/// Collects all of the configuration options used by SMR into one location for validation and additional programming
	/// convenience.
	/// </summary>
	public class SmrConfiguration
	{
		#region // Keys and Key Conversions //

		/// <summary>
		/// Each member's number is the collection slot that ToCollection writes the matching option
		/// into, so changing a number moves that option to another slot; the type of each stored
		/// value is chosen in ToCollection.
		/// </summary>
		private enum Key
		{
			ClientID = 0,
			MachineID = 1,
			ProductName = 2,
			ProductVersion = 3,
			ProgressCallbacks = 4,
			ExcludedPaths = 5,
			TempPath = 6,
			AllowPING = 7,
			AllowFileSubmit = 8,
			ExcludeClass3Signed = 9,
			CheckForAdminPriv = 10,
			EnableDefValidation = 11,
			ReputationGoodThreshold = 12,
			ReputationBadThreshold = 13,
			ReputationCAT = 14,
			ReputationTimeoutMS = 15,
			ProxyServer = 16,
			ProxyBypassList = 17,
			DefinitionsUpdateURL = 18,
			RootkitDetectionMode = 19,
			ProxyAutoDetect = 20,
			ProxyAutoConfigureURL = 21,
			ProxyAuthorizationUsername = 22,
			ProxyAuthorizationPassword = 23,
			NetworkResiliency = 24,
			TargetOS = 25
		}

		#endregion

		public string ClientId { get; set; }
		public Guid MachineId { get; set; }
		public string ProductName { get; set; }
		public string ProductVersion { get; set; }
		/// <summary>
		/// Created empty by the constructor and replaceable only inside the class; callers add to
		/// the list, and ToCollection sends it only when it holds at least one path.
		/// </summary>
		public ICollection<string> ExcludedPaths { get; private set; }
		public string TempPath { get; set; }
		/// <summary>
		/// For this and each later nullable or reference-typed option, null means ToCollection
		/// leaves its key out of the collection entirely.
		/// </summary>
		public bool? AllowPING { get; set; }
		public bool? AllowFileSubmit { get; set; }
		public bool? ExcludeClass3Signed { get; set; }
		public bool? CheckForAdminPriv { get; set; }
		public bool? EnableDefValidation { get; set; }
		public uint? ReputationGoodThreshold { get; set; }
		public uint? ReputationBadThreshold { get; set; }
		public string ReputationCAT { get; set; }
		public uint? ReputationTimeoutMS { get; set; }
		public string ProxyServer { get; set; }
		public string ProxyBypassList { get; set; }
		public string DefinitionsUpdateURL { get; set; }
		public RootkitDetectionMode? RootkitDetectionMode { get; set; }
		public bool? ProxyAutoDetect { get; set; }
		public string ProxyAutoConfigureURL { get; set; }
		public string ProxyAuthorizationUsername { get; set; }
		public string ProxyAuthorizationPassword { get; set; }
		public NetworkResiliencyEffort? NetworkResiliency { get; set; }
		public string TargetOS { get; set; }

		/// <summary>
		/// Fills the four options that ToCollection insists on, so a default instance passes its
		/// validation; every instance also gets a fresh random machine GUID.
		/// </summary>
		public SmrConfiguration()
		{
			this.ExcludedPaths = new List<string>();
			this.ClientId = "SEP Support Tool";
			this.MachineId = Guid.NewGuid();
			this.ProductName = "SEP Support Tool";
			this.ProductVersion = "2.5.0.37";
		}

		/// <summary>
		/// Runs the parameterless constructor first and then replaces the random GUID; new Guid
		/// throws on a null or badly formatted string, so no instance is built with an unparsable
		/// id.
		/// </summary>
		public SmrConfiguration(string machineId) : this()
		{
			this.MachineId = new Guid(machineId);
		}

		/// <summary>
		/// Managed shape of a progress report: the native text pointers arrive already converted to
		/// strings (null where the pointer was zero) and the native return code cast to int.
		/// </summary>
		public delegate void Callback (SmrStatusCode status, string message, string parameter, int result);
		public Callback UserCallback { get; set; }

		/// <summary>
		/// Reassigned on each ToCollection call, so it refers to the delegate most recently handed
		/// to native code.
		/// </summary>
		private Invoke.ProgressFn callback;
		/// <summary>
		/// Adapter handed to native code: it does nothing while UserCallback is null, otherwise
		/// reads both message pointers as Unicode strings and forwards code, text, parameter and
		/// result.
		/// </summary>
		private void progress_callback(IntPtr cookie, SmrStatusCode code, IntPtr messageText, IntPtr messageParam, SmrReturnCode result)
		{
			if (UserCallback != null)
			{
				// ToInt64 compares the whole pointer value, so the zero test works the same in
				// 32-bit and 64-bit processes.
				string textmess = (messageText.ToInt64() == 0) ? null : Marshal.PtrToStringUni(messageText);
				string param = (messageParam.ToInt64() == 0) ? null : Marshal.PtrToStringUni(messageParam);
				UserCallback(code, textmess, param, (int)result);
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when ClientId, ProductName or ProductVersion is null or
		/// empty; otherwise builds a new collection with those, the machine GUID and the progress
		/// callback, then adds each optional setting that has a value. Every call returns a
		/// separate collection.
		/// </summary>
		internal SmrCollection ToCollection()
		{
			if (string.IsNullOrEmpty(this.ClientId) ||
				string.IsNullOrEmpty(this.ProductName) ||
				string.IsNullOrEmpty(this.ProductVersion))
				throw new InvalidOperationException("Must supply at least Client ID, Product Name and Product Version.");

			var collection = new SmrCollection();

			collection.Set((int)Key.ClientID, this.ClientId);
			// Format "D" gives the 36-character hyphenated form with hex groups of 8, 4, 4, 4 and
			// 12 digits.
			collection.Set((int)Key.MachineID, this.MachineId.ToString("D"));
			collection.Set((int)Key.ProductName, this.ProductName);
			collection.Set((int)Key.ProductVersion, this.ProductVersion);
			// The callback slot is written even when no UserCallback is set, because
			// progress_callback checks for one each time it is invoked.
			callback = new Invoke.ProgressFn(progress_callback);
			collection.Set((int)Key.ProgressCallbacks, Invoke.CreateProgressCallback(callback));

			// An empty list is left out instead of being sent as an empty nested collection; a
			// non-empty one is copied into a child SmrCollection.
			if (this.ExcludedPaths.Count > 0)
				collection.Set((int)Key.ExcludedPaths, (SymBase)new SmrCollection(this.ExcludedPaths));

			if (this.TempPath != null)
				collection.Set((int)Key.TempPath, this.TempPath);

			if (this.AllowPING != null)
				collection.Set((int)Key.AllowPING, this.AllowPING.Value);

			if (this.AllowFileSubmit != null)
				collection.Set((int)Key.AllowFileSubmit, this.AllowFileSubmit.Value);

			if (this.ExcludeClass3Signed != null)
				collection.Set((int)Key.ExcludeClass3Signed, this.ExcludeClass3Signed.Value);

			if (this.CheckForAdminPriv != null)
				collection.Set((int)Key.CheckForAdminPriv, this.CheckForAdminPriv.Value);

			if (this.EnableDefValidation != null)
				collection.Set((int)Key.EnableDefValidation, this.EnableDefValidation.Value);

			// The uint is cast to int; in the default unchecked context a value above int.MaxValue
			// wraps, e.g. 3000000000 is stored as -1294967296. The two threshold keys that follow
			// use the same cast.
			if (this.ReputationGoodThreshold != null)
				collection.Set((int)Key.ReputationGoodThreshold, (int)this.ReputationGoodThreshold.Value);

			if (this.ReputationBadThreshold != null)
				collection.Set((int)Key.ReputationBadThreshold, (int)this.ReputationBadThreshold.Value);
			
			if (this.ReputationCAT != null)
				collection.Set((int)Key.ReputationCAT, this.ReputationCAT);

			if (this.ReputationTimeoutMS != null)
				collection.Set((int)Key.ReputationTimeoutMS, (int)this.ReputationTimeoutMS.Value);
			
			if (this.ProxyServer != null)
				collection.Set((int)Key.ProxyServer, this.ProxyServer);

			if (this.ProxyBypassList != null)
				collection.Set((int)Key.ProxyBypassList, this.ProxyBypassList);
			
			if (this.DefinitionsUpdateURL != null)
				collection.Set((int)Key.DefinitionsUpdateURL, this.DefinitionsUpdateURL);

			// Enum options are stored as their underlying int value.
			if (this.RootkitDetectionMode != null)
				collection.Set((int)Key.RootkitDetectionMode, (int)this.RootkitDetectionMode.Value);

			if (this.ProxyAutoDetect != null)
				collection.Set((int)Key.ProxyAutoDetect, this.ProxyAutoDetect.Value);

			if (this.ProxyAutoConfigureURL != null)
				collection.Set((int)Key.ProxyAutoConfigureURL, this.ProxyAutoConfigureURL);

			if (this.ProxyAuthorizationUsername != null)
				collection.Set((int)Key.ProxyAuthorizationUsername, this.ProxyAuthorizationUsername);

			if (this.ProxyAuthorizationPassword != null)
				collection.Set((int)Key.ProxyAuthorizationPassword, this.ProxyAuthorizationPassword);

			if (this.NetworkResiliency != null)
				collection.Set((int)Key.NetworkResiliency, (int)this.NetworkResiliency.Value);
			
			if (this.TargetOS != null)
				collection.Set((int)Key.TargetOS, this.TargetOS);

			// As above, the delegate is kept in the callback field, and the same slot is written again.
			// A delegate held only by a temporary can be garbage collected while native code still
			// holds a pointer to it, so the field keeps it reachable for as long as this
			// configuration object lives.
			if (this.UserCallback != null)
			{
				// declare an instance of this function pointer type
				callback = new Invoke.ProgressFn(progress_callback);
				collection.Set((int)Key.ProgressCallbacks, Invoke.CreateProgressCallback(callback));
			}

			// all done
			return collection;
		}
	}

	/// <summary>
	/// Read-only snapshot of one reputation result; the constructor copies every value out of the
	/// collection, so the object stays usable after GetResult disposes that collection.
	/// </summary>
	public class SmrReputation
	{
		public int Reputation { get; private set; }
		public DateTime FirstSeen { get; private set; }
		public uint PrevalenceBand { get; private set; }
		public bool AlvovioTrusted { get; private set; }
		public bool CommunityPresent { get; private set; }

		/// <summary>
		/// A missing key falls back to 0 or false instead of failing, so a partial result still
		/// yields an object.
		/// </summary>
		internal SmrReputation(SmrCollection data)
		{
			int score;
			Reputation = data.TryGet((int)Key.Reputation, out score) ? score : 0;

			long filetime;
			try
			{
				// A missing first-seen value becomes file time 0, which converts to the file-time
				// epoch rather than DateTime.MinValue; only an out-of-range value, such as a
				// negative one, reaches the catch.
				FirstSeen = DateTime.FromFileTimeUtc(data.TryGet((int)Key.FirstSeen, out filetime) ? filetime : 0);
			}
			catch (ArgumentOutOfRangeException)
			{
				FirstSeen = DateTime.MinValue;
			}
			// Reuses the score variable: the band is read as an int and then cast to uint.
			PrevalenceBand = (uint)(data.TryGet((int)Key.PrevalenceBand, out score) ? score : 0);

			bool val;
			AlvovioTrusted = data.TryGet((int)Key.AlvovioTrusted, out val) ? val : false;
			CommunityPresent = data.TryGet((int)Key.CommunityPresent, out val) ? val : false;
		}

		/// <summary>
		/// Slot numbers of the result collection read by the constructor.
		/// </summary>
		private enum Key
		{
			Reputation = 0,
			FirstSeen = 1,
			PrevalenceBand = 2,
			AlvovioTrusted = 3,
			CommunityPresent = 4
		}
	}

	/// <summary>
	/// Describes one file for a reputation query; ToCollection checks it before it is converted for
	/// the native side.
	/// </summary>
	public class SmrFileInfo
	{
		public string FullPath {get; set;}
		public string MD5Hash {get; set;}
		public string SHA256Hash {get; set;}
		public string SignatureCompanyName { get; set; }
		public string SignatureIssuer { get; set; }

		public SmrFileInfo(string fullPath, string md5Hash, string sha256)
		{
			FullPath = fullPath;
			MD5Hash = md5Hash;
			SHA256Hash = sha256;
		}

		private enum Key
		{
			FullPath = 0,
			MD5Hash = 1,
			SHA256Hash = 2,
			SignatureCompanyName = 3,
			SignatureIssuer = 4
		}

		/// <summary>
		/// Requires path, MD5 and SHA-256 all non-empty, and the two signature fields either both
		/// set or both empty; e.g. a company name with an empty issuer throws
		/// InvalidOperationException. Empty signature fields are simply left out of the collection.
		/// </summary>
		internal SmrCollection ToCollection()
		{
			if (string.IsNullOrEmpty(this.FullPath) || string.IsNullOrEmpty(this.MD5Hash) || string.IsNullOrEmpty(this.SHA256Hash))
				throw new InvalidOperationException("FullPath, MD5Hash and SHA256Hash must all be provided.");

			if ((string.IsNullOrEmpty(this.SignatureCompanyName) && !string.IsNullOrEmpty(this.SignatureIssuer)) ||
				(!string.IsNullOrEmpty(this.SignatureCompanyName) && string.IsNullOrEmpty(this.SignatureIssuer)))
				throw new InvalidOperationException("If either SignatureCompanyName or SignatureIssuer has a value, both must have values.");

			var collection = new SmrCollection();

			collection.Set((int)Key.FullPath, this.FullPath);
			collection.Set((int)Key.MD5Hash, this.MD5Hash);
			collection.Set((int)Key.SHA256Hash, this.SHA256Hash);

			if (!string.IsNullOrEmpty(this.SignatureCompanyName))
				collection.Set((int)Key.SignatureCompanyName, this.SignatureCompanyName);

			if (!string.IsNullOrEmpty(this.SignatureIssuer))
				collection.Set((int)Key.SignatureIssuer, this.SignatureIssuer);

			return collection;
		}
	}

	#region // Streams: SmrStream, SmrMemoryStream, SmrFileStream //

	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for Streams
	/// </summary>
	public class SmrStream : SymBase
	{
		/// <summary>
		/// Typed view of the same object the base holds, giving access to the stream vtable.
		/// </summary>
		private CSymBase<VStream> _obj;

		/// <summary>
		/// Wraps an existing native pointer; the base keeps the CSymBase in _inst, and the cast
		/// recovers the typed view from it.
		/// </summary>
		internal SmrStream(IntPtr inst) : base(new CSymBase<VStream>(inst)) { _obj = (CSymBase<VStream>)_inst; }
		internal SmrStream(CSymBase<VStream> obj) : base(obj) { _obj = obj; }

		public long Size
		{
			get { return _obj._vtbl.GetSize(Instance); }
			set { _obj._vtbl.SetSize(Instance, value); }
		}
		public long Position
		{
			get { return _obj._vtbl.GetPosition(Instance); }
			set { _obj._vtbl.SetPosition(Instance, value); }
		}
		/// <summary>
		/// A negative n_bytes, the default, means the whole array, e.g. a 512-byte array writes 512
		/// bytes; a non-negative count is passed through unchanged.
		/// </summary>
		public void Write(byte[] data, int n_bytes = -1)
		{
			if (n_bytes < 0)
				n_bytes = data.Length;
			_obj._vtbl.Write(Instance, data, n_bytes);
		}
		/// <summary>
		/// Same count rule as Write; returns whatever value the native read reports.
		/// </summary>
		public int Read(byte[] data, int n_bytes = -1)
		{
			if (n_bytes < 0)
				n_bytes = data.Length;
			return _obj._vtbl.Read(Instance, data, n_bytes);
		}
	}

	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for MemoryStream
	/// </summary>
	public class SmrMemoryStream : SmrStream
	{
		/// <summary>
		/// Creates a new native memory stream from its object ID and stream interface ID.
		/// </summary>
		public SmrMemoryStream() : base(new CSymBase<VStream>(ref OBJID.MemoryStream, ref IID.Stream)) { }
	}

	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for FileStream
	/// </summary>
	public class SmrFileStream : SmrStream
	{
		/// <summary>
		/// Second typed view carrying both vtables; this private field is separate from SmrStream's
		/// own _obj, which the base constructor sets from the same object.
		/// </summary>
		private CSymBase<VStream, VFileStream> _obj;

		internal SmrFileStream() : this(new CSymBase<VStream, VFileStream>(ref OBJID.FileStream, ref IID.FileStream)) { }
		internal SmrFileStream(IntPtr inst) : this(new CSymBase<VStream, VFileStream>(inst)) { }
		internal SmrFileStream(CSymBase<VStream, VFileStream> obj) : base((CSymBase<VStream>)obj) { _obj = obj; }

		/// <summary>
		/// Uses the second vtable, the file-stream interface, to attach a handle to the stream.
		/// </summary>
		public void SetFile(IntPtr handle) { _obj._vtbl2.SetFile(Instance, handle); }
	}
	#endregion // Streams

	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for Digest
	/// </summary>
	public class SmrDigest : SymBase
	{
		private CSymBase<VDigest> _obj;

		internal SmrDigest() : this(new CSymBase<VDigest>(ref OBJID.Digest, ref IID.Digest)) { }
		internal SmrDigest(IntPtr inst) : this(new CSymBase<VDigest>(inst)) { }
		internal SmrDigest(CSymBase<VDigest> obj) : base(obj) { _obj = obj; }

		/// <summary>
		/// Same -1 convention as SmrStream; only the first n_bytes of the buffer are hashed with
		/// the chosen algorithm.
		/// </summary>
		public byte[] GetHash(DigestAlgorithm alg, byte[] buffer, int n_bytes = -1)
		{
			if (n_bytes < 0)
				n_bytes = buffer.Length;
			return _obj._vtbl.GetHash(Instance, alg, buffer, n_bytes);
		}
		public string GetHashString(DigestAlgorithm alg, byte[] buffer, int n_bytes = -1)
		{
			if (n_bytes < 0)
				n_bytes = buffer.Length;
			// The native string is wrapped, converted to a managed string, and disposed before the
			// value is returned.
			using (var str = new SmrString(_obj._vtbl.GetHashString(Instance, alg, buffer, n_bytes)))
				return (string)str;
		}

	}

	/// <summary>
	/// Proxy settings object whose Instance pointer is passed to the download, query and submission
	/// wrappers.
	/// </summary>
	public class SmrProxyConfiguration : SymBase
	{
		private CSymBase<VProxyConfiguration> _obj;

		internal SmrProxyConfiguration() : this(new CSymBase<VProxyConfiguration>(ref OBJID.ProxyConfiguration, ref IID.ProxyConfiguration)) { }
		internal SmrProxyConfiguration(IntPtr inst) : this(new CSymBase<VProxyConfiguration>(inst)) { }
		internal SmrProxyConfiguration(CSymBase<VProxyConfiguration> obj) : base(obj) { _obj = obj; }

		public void SetProxyAutoConfig(bool auto_detect_enabled, string autoconfig_url = null)
		{
			_obj._vtbl.SetProxyAutoConfig(Instance, auto_detect_enabled, autoconfig_url);
		}

		public void SetProxyInformation(ProxyType access_type, string proxy = null, string proxy_bypass = null)
		{
			_obj._vtbl.SetProxyInformation(Instance, access_type, proxy, proxy_bypass);
		}
		
		public void SetProxyCredentials(string username = null, string password = null)
		{
			_obj._vtbl.SetProxyCredentials(Instance, username, password);
		}
	}

	public class SmrHTTPDownload : SymBase
	{
		private CSymBase<VHTTPDownload> _obj;

		internal SmrHTTPDownload() : this(new CSymBase<VHTTPDownload>(ref OBJID.HTTPDownload, ref IID.HTTPDownload)) { }
		internal SmrHTTPDownload(IntPtr inst) : this(new CSymBase<VHTTPDownload>(inst)) { }
		internal SmrHTTPDownload(CSymBase<VHTTPDownload> obj) : base(obj) { _obj = obj; }

		public void SetUserAgent(string user_agent)
		{ _obj._vtbl.SetUserAgent(Instance, user_agent); }

		public void SetProxyInformation(SmrProxyConfiguration proxy_info)
		{ _obj._vtbl.SetProxyInformation(Instance, proxy_info.Instance); }

		/// <summary>
		/// output_stream must be non-null because its Instance is read directly, unlike Upload,
		/// which maps null streams to IntPtr.Zero.
		/// </summary>
		public void Download(string uri, SmrStream output_stream, NetworkResiliencyEffort how_hard_to_try = NetworkResiliencyEffort.Normal)
		{ _obj._vtbl.Download(Instance, uri, output_stream.Instance, how_hard_to_try); }

		public void Upload(string uri, string verb, string headers, SmrStream input_stream = null, SmrStream output_stream = null, NetworkResiliencyEffort how_hard_to_try = NetworkResiliencyEffort.Normal)
		{
			var is_ptr = (input_stream == null) ? IntPtr.Zero : input_stream.Instance;
			var os_ptr = (output_stream == null) ? IntPtr.Zero : output_stream.Instance;
			_obj._vtbl.Upload(Instance, uri, verb, headers, is_ptr, os_ptr, how_hard_to_try);
		}
	}

	public class SmrReputationQuery : SymBase
	{
		private CSymBase<VReputationQuery> _obj;

		/// <summary>
		/// The only public constructor among these wrappers, so callers can create a query
		/// directly.
		/// </summary>
		public SmrReputationQuery() : this(new CSymBase<VReputationQuery>(ref OBJID.ReputationQuery, ref IID.ReputationQuery)) { }
		internal SmrReputationQuery(IntPtr inst) : this(new CSymBase<VReputationQuery>(inst)) { }
		internal SmrReputationQuery(CSymBase<VReputationQuery> obj) : base(obj) { _obj = obj; }

		public void BeginQuery(string cat, string reputation_server, string user_agent, SmrProxyConfiguration proxy_info = null)
		{
			var proxy_ptr = (proxy_info == null) ? IntPtr.Zero : proxy_info.Instance;
			_obj._vtbl.BeginQuery(Instance, cat, reputation_server, user_agent, proxy_ptr);
		}

		/// <summary>
		/// ToCollection runs first, so an incomplete SmrFileInfo throws before anything reaches the
		/// native query; the temporary collection is disposed once the native call returns.
		/// </summary>
		public void AddToQuery(SmrFileInfo file_info)
		{
			using (var collection = file_info.ToCollection())
				_obj._vtbl.AddToQueryCollection(Instance, collection.Instance);
		}

		public void AddToQuery(SmrFileTarget file)
		{ _obj._vtbl.AddToQueryFileTarget(Instance, file.Instance); }

		public void SubmitQuery()
		{ _obj._vtbl.SubmitQuery(Instance); }

		public void WaitForResults(uint timeout_ms)
		{ _obj._vtbl.WaitForResults(Instance, timeout_ms); }

		/// <summary>
		/// The native result collection is wrapped, copied into a new SmrReputation, and disposed
		/// before returning.
		/// </summary>
		public SmrReputation GetResult(byte[] file_sha256_hash, uint timeout_ms)
		{
			using (var collection = new SmrCollection(_obj._vtbl.GetResult(Instance, file_sha256_hash, timeout_ms)))
				return new SmrReputation(collection);
		}
	}

	public class SmrSubmissionControl : SymBase
	{
		private CSymBase<VSubmissionControl> _obj;

		internal SmrSubmissionControl() : this(new CSymBase<VSubmissionControl>(ref OBJID.SubmissionControl, ref IID.SubmissionControl)) { }
		internal SmrSubmissionControl(IntPtr inst) : this(new CSymBase<VSubmissionControl>(inst)) { }
		internal SmrSubmissionControl(CSymBase<VSubmissionControl> obj) : base(obj) { _obj = obj; }

		public void SetUserAgent(string user_agent)
		{ _obj._vtbl.SetUserAgent(Instance, user_agent); }

		public void SetProductInfo(string name, string version)
		{ _obj._vtbl.SetProductInfo(Instance, name, version); }

		public void SetComponentInfo(string name, string version)
		{ _obj._vtbl.SetComponentInfo(Instance, name, version); }

		public void SetUpdateURL(string uri, SmrProxyConfiguration proxy_info = null, bool validate_package = true)
		{
			var proxy_ptr = (proxy_info == null) ? IntPtr.Zero : proxy_info.Instance;
			_obj._vtbl.SetUpdateURL(Instance, uri, proxy_ptr, validate_package);
		}
		
		public void SetTempPath(string temp_path)
		{ _obj._vtbl.SetTempPath(Instance, temp_path); }

		/// <summary>
		/// Any return code other than S_False is reported as true.
		/// </summary>
		public bool AddSubmissionType(string submission_type)
		{
			// We ignore duplicate submission types, so caller can silently delegate to whoever is capable of processing left-over types.
			// Because we ignore, the new type will be silently ignored, and False will be returned.
			return _obj._vtbl.AddSubmissionType(Instance, submission_type) != SmrReturnCode.S_False;
		}

		public void LoadSCD(SmrStream xml_stream)
		{ _obj._vtbl.LoadSCD(Instance, xml_stream.Instance); }
		
		public string GetSCDSequence()
		{
			using (var str = new SmrString(_obj._vtbl.GetSCDSequence(Instance)))
				return (string)str;
		}

		public bool IsSubmissionEnabled(string submission_type)
		{ return _obj._vtbl.IsSubmissionEnabled(Instance, submission_type); }

		public bool ShouldSubmitNextItem(string submission_type)
		{ return _obj._vtbl.ShouldSubmitNextItem(Instance, submission_type); }

		public uint GetMaxHeaderSize(string submission_type)
		{ return _obj._vtbl.GetMaxHeaderSize(Instance, submission_type); }

		public uint GetMaxFileSize(string submission_type)
		{ return _obj._vtbl.GetMaxFileSize(Instance, submission_type); }
	
		public string GetSubmissionServerInfo(string submission_type)
		{
			using (var str = new SmrString(_obj._vtbl.GetSubmissionServerInfo(Instance, submission_type)))
				return (string)str;
		}
	}

	public class SmrSubmissionInfo : SymBase
	{
		private CSymBase<VSubmissionInfo> _obj;

		internal SmrSubmissionInfo(IntPtr inst) : this(new CSymBase<VSubmissionInfo>(inst)) { }
		internal SmrSubmissionInfo(CSymBase<VSubmissionInfo> obj) : base(obj) { _obj = obj; }

		public void AddHeader(string header_name, string header_value)
		{ _obj._vtbl.AddHeader(Instance, header_name, header_value); }

		public void SetData(SmrStream input_stream)
		{ _obj._vtbl.SetData(Instance, input_stream.Instance); }
	}

	public class SmrSubmitData : SymBase
	{
		private CSymBase<VSubmitData> _obj;

		internal SmrSubmitData() : this(new CSymBase<VSubmitData>(ref OBJID.SubmitData, ref IID.SubmitData)) { }
		internal SmrSubmitData(IntPtr inst) : this(new CSymBase<VSubmitData>(inst)) { }
		internal SmrSubmitData(CSymBase<VSubmitData> obj) : base(obj) { _obj = obj; }
	
		/// <summary>
		/// Passes both stream instances to the native call and returns the byte array it produces.
		/// </summary>
		public byte[] ObfuscateForSubmission(SmrStream input_stream, SmrStream output_stream)
		{ return _obj._vtbl.ObfuscateForSubmission(Instance, input_stream.Instance, output_stream.Instance); }

		/// <summary>
		/// A null proxy is sent as IntPtr.Zero.
		/// </summary>
		public void Initialize(SmrSubmissionControl submission_control, SmrProxyConfiguration proxy_info = null)
		{
			var proxy_ptr = (proxy_info == null) ? IntPtr.Zero : proxy_info.Instance;
			_obj._vtbl.Initialize(Instance, submission_control.Instance, proxy_ptr);
		}
		
		/// <summary>
		/// Wraps the native pointer returned for the given submission type in a new
		/// SmrSubmissionInfo.
		/// </summary>
		public SmrSubmissionInfo CreateSubmission(string submission_type)
		{ return new SmrSubmissionInfo(_obj._vtbl.CreateSubmission(Instance, submission_type)); }

		/// <summary>
		/// As with AddSubmissionType, only S_False gives false; every other code gives true.
		/// </summary>
		public bool Submit(SmrSubmissionInfo submission_info)
		{
			return _obj._vtbl.Submit(Instance, submission_info.Instance) != SmrReturnCode.S_False;
		}

		public void SubmitAsync(SmrSubmissionInfo submission_info)
		{ _obj._vtbl.SubmitAsync(Instance, submission_info.Instance); }

		public void WaitForAsyncOps(uint timeout_ms)
		{ _obj._vtbl.WaitForAsyncOps(Instance, timeout_ms); }
	}
}
