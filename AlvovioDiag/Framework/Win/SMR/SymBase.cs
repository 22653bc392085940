using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Alvovio.Diag.Framework.Win.SMR
{
	/// <summary>
	/// Base of the managed wrappers of the SMR engine's objects (SmrStream, SmrDigest, ...).
	/// </summary>
	/// <remarks>
	/// An engine object is native and reference counted, like a COM object: its first field
	/// points to a table of functions (the vtable) whose first three slots are QueryInterface,
	/// AddRef and Release, followed by the methods of its interface. A wrapper holds one
	/// reference and releases it when disposed.
	/// </remarks>
	public class SymBase : IDisposable
	{
		protected CSymBase _inst;

		protected SymBase(CSymBase inst)
		{
			_inst = inst;
		}

		/// <summary>
		/// Gets the native object, to pass to engine calls; zero once disposed.
		/// </summary>
		public IntPtr Instance
		{
			get { return _inst.Instance; }
		}

		public void Dispose()
		{
			_inst.Dispose();
		}
	}

	/// <summary>
	/// One reference to a native engine object.
	/// </summary>
	public class CSymBase : IDisposable
	{
		/// <summary>
		/// The slot of the first interface method, after QueryInterface, AddRef and Release.
		/// </summary>
		internal const Int32 FirstInterfaceSlot = 3;

		private const Int32 ReleaseSlot = 2;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate UInt32 ReleaseFn(IntPtr inst);

		private IntPtr _instance;

		/// <summary>
		/// Takes over a reference the engine returned; a zero pointer stands for no object.
		/// </summary>
		public CSymBase(IntPtr inst)
		{
			_instance = inst;
		}

		/// <summary>
		/// Creates an engine object of class <paramref name="objid"/> with interface
		/// <paramref name="iid"/>.
		/// </summary>
		public CSymBase(ref Guid objid, ref Guid iid)
		{
			Invoke.Check(Invoke.SmrCreateObject(ref objid, ref iid, out _instance));
		}

		~CSymBase()
		{
			Release();
		}

		public IntPtr Instance
		{
			get { return _instance; }
		}

		public void Dispose()
		{
			Release();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Binds a vtable wrapper to the methods of the object that start at
		/// <paramref name="first_slot"/>.
		/// </summary>
		protected V Bind<V>(Int32 first_slot) where V : VTable, new()
		{
			V vtbl = new V();
			vtbl.Bind(_instance, first_slot);
			return vtbl;
		}

		private void Release()
		{
			IntPtr inst = Interlocked.Exchange(ref _instance, IntPtr.Zero);
			if (inst != IntPtr.Zero)
			{
				IntPtr vtbl = Marshal.ReadIntPtr(inst);
				ReleaseFn release = (ReleaseFn)Marshal.GetDelegateForFunctionPointer(Marshal.ReadIntPtr(vtbl, ReleaseSlot * IntPtr.Size), typeof(ReleaseFn));
				release(inst);
			}
		}
	}

	/// <summary>
	/// An engine object with the interface <typeparamref name="V"/>.
	/// </summary>
	public class CSymBase<V> : CSymBase where V : VTable, new()
	{
		internal readonly V _vtbl;

		public CSymBase(IntPtr inst)
			: base(inst)
		{
			_vtbl = Bind<V>(FirstInterfaceSlot);
		}

		public CSymBase(ref Guid objid, ref Guid iid)
			: base(ref objid, ref iid)
		{
			_vtbl = Bind<V>(FirstInterfaceSlot);
		}
	}

	/// <summary>
	/// An engine object whose interface <typeparamref name="V2"/> extends
	/// <typeparamref name="V1"/>: the methods of V2 follow those of V1 in the same vtable.
	/// </summary>
	public class CSymBase<V1, V2> : CSymBase<V1> where V1 : VTable, new() where V2 : VTable, new()
	{
		internal readonly V2 _vtbl2;

		public CSymBase(IntPtr inst)
			: base(inst)
		{
			_vtbl2 = Bind<V2>(FirstInterfaceSlot + _vtbl.SlotCount);
		}

		public CSymBase(ref Guid objid, ref Guid iid)
			: base(ref objid, ref iid)
		{
			_vtbl2 = Bind<V2>(FirstInterfaceSlot + _vtbl.SlotCount);
		}
	}

	/// <summary>
	/// Base of the vtable wrappers (VStream, VDigest, ...): each calls the methods of one
	/// interface by slot. Every method returns an SmrReturnCode; a failure code is thrown as an
	/// exception, and results come back through out parameters.
	/// </summary>
	public abstract class VTable
	{
		private IntPtr _vtbl;
		private Int32 _first_slot;

		/// <summary>
		/// Gets the number of methods of the interface.
		/// </summary>
		internal abstract Int32 SlotCount { get; }

		internal void Bind(IntPtr inst, Int32 first_slot)
		{
			_vtbl = (inst == IntPtr.Zero) ? IntPtr.Zero : Marshal.ReadIntPtr(inst);
			_first_slot = first_slot;
		}

		/// <summary>
		/// Gets method <paramref name="index"/> of the interface as a delegate of type
		/// <typeparamref name="D"/>.
		/// </summary>
		protected D Slot<D>(Int32 index) where D : class
		{
			if (_vtbl == IntPtr.Zero)
				throw new ObjectDisposedException(GetType().Name);

			IntPtr function = Marshal.ReadIntPtr(_vtbl, (_first_slot + index) * IntPtr.Size);
			return (D)(Object)Marshal.GetDelegateForFunctionPointer(function, typeof(D));
		}

		/// <summary>
		/// Throws the exception of a failure code; success codes are returned.
		/// </summary>
		protected static SmrReturnCode Check(SmrReturnCode result)
		{
			return Invoke.Check(result);
		}
	}
}
