using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.Win.SMR
{
	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for Collection: values by integer key, used for
	/// settings passed to the engine and for results coming back.
	/// </summary>
	public class SmrCollection : SymBase
	{
		private CSymBase<VCollection> _obj;

		public SmrCollection() : this(new CSymBase<VCollection>(ref OBJID.Collection, ref IID.Collection)) { }
		internal SmrCollection(IntPtr inst) : this(new CSymBase<VCollection>(inst)) { }
		internal SmrCollection(CSymBase<VCollection> obj) : base(obj) { _obj = obj; }

		/// <summary>
		/// A list of strings: the keys are their positions, from 0.
		/// </summary>
		public SmrCollection(IEnumerable<string> items) : this()
		{
			int key = 0;
			foreach (string item in items)
				Set(key++, item);
		}

		public void Set(int key, string value)
		{ _obj._vtbl.SetString(Instance, key, value); }

		public void Set(int key, bool value)
		{ _obj._vtbl.SetBool(Instance, key, value); }

		public void Set(int key, int value)
		{ _obj._vtbl.SetInt32(Instance, key, value); }

		/// <summary>
		/// Stores a pointer, such as Invoke.CreateProgressCallback gives.
		/// </summary>
		public void Set(int key, IntPtr value)
		{ _obj._vtbl.SetPointer(Instance, key, value); }

		/// <summary>
		/// Stores an engine object, such as a nested collection.
		/// </summary>
		public void Set(int key, SymBase value)
		{ _obj._vtbl.SetObject(Instance, key, value.Instance); }

		/// <returns>False if there is no value with this key.</returns>
		public bool TryGet(int key, out int value)
		{ return _obj._vtbl.GetInt32(Instance, key, out value) == SmrReturnCode.S_OK; }

		public bool TryGet(int key, out long value)
		{ return _obj._vtbl.GetInt64(Instance, key, out value) == SmrReturnCode.S_OK; }

		public bool TryGet(int key, out bool value)
		{ return _obj._vtbl.GetBool(Instance, key, out value) == SmrReturnCode.S_OK; }
	}

	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for String: text the engine returns.
	/// </summary>
	public class SmrString : SymBase
	{
		private CSymBase<VString> _obj;

		/// <summary>
		/// Takes over a string the engine returned; a zero pointer is the null string.
		/// </summary>
		internal SmrString(IntPtr inst) : this(new CSymBase<VString>(inst)) { }
		internal SmrString(CSymBase<VString> obj) : base(obj) { _obj = obj; }

		public static explicit operator string(SmrString str)
		{
			if (str == null || str.Instance == IntPtr.Zero)
				return null;
			return Marshal.PtrToStringUni(str._obj._vtbl.GetBuffer(str.Instance));
		}
	}

	/// <summary>
	/// Wrapper around Alvovio's unmanaged SMR API for FileTarget: a file the engine found, which
	/// can be put to a reputation query.
	/// </summary>
	public class SmrFileTarget : SymBase
	{
		private CSymBase<VFileTarget> _obj;

		internal SmrFileTarget(IntPtr inst) : this(new CSymBase<VFileTarget>(inst)) { }
		internal SmrFileTarget(CSymBase<VFileTarget> obj) : base(obj) { _obj = obj; }

		/// <summary>
		/// The path of the file as the file system names it.
		/// </summary>
		public string FileSystemPath
		{
			get
			{
				using (SmrString path = new SmrString(_obj._vtbl.GetFileSystemPath(Instance)))
					return (string)path;
			}
		}

		public byte[] GetFileHash(HashAlgorithm alg)
		{ return _obj._vtbl.GetFileHash(Instance, alg); }

		/// <summary>
		/// The reputation the engine has for the file. A file without one gives zero values, so
		/// FirstSeen is 1601-01-01.
		/// </summary>
		public SmrReputation GetReputationInformation()
		{
			using (SmrCollection collection = new SmrCollection(_obj._vtbl.GetReputationInformation(Instance)))
				return new SmrReputation(collection);
		}
	}
}
