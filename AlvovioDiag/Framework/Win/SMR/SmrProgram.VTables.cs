using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.Win.SMR
{
	// The interfaces of the scanning engine object and of the programs it finds, method by
	// method in vtable order, in the same conventions as the other engine objects (VTables.cs):
	// methods return an SmrReturnCode, results come through out parameters, objects coming back
	// carry one reference and strings coming back are engine strings (SmrString).

	/// <summary>
	/// IID.Smr: the scanning engine, created with a configuration collection.
	/// </summary>
	public class VSmr : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode ObjectFn(IntPtr inst, IntPtr obj);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetBoolFn(IntPtr inst, [MarshalAs(UnmanagedType.Bool)] out Boolean value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetObjectFn(IntPtr inst, out IntPtr obj);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode ObjectFileFn(IntPtr inst, IntPtr obj, String file);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate SmrReturnCode FileGetObjectFn(IntPtr inst, String file, out IntPtr obj);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode NoArgFn(IntPtr inst);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetInt32Fn(IntPtr inst, out Int32 value);

		internal override Int32 SlotCount { get { return 11; } }

		/// <summary>
		/// Applies the configuration (an SmrCollection); must come before any other call.
		/// </summary>
		public void Initialize(IntPtr inst, IntPtr configuration)
		{ Check(Slot<ObjectFn>(0)(inst, configuration)); }

		public Boolean IsRebootRequired(IntPtr inst)
		{
			Boolean value;
			Check(Slot<GetBoolFn>(1)(inst, out value));
			return value;
		}

		/// <returns>A program list.</returns>
		public IntPtr FindLoadpoints(IntPtr inst)
		{
			IntPtr list;
			Check(Slot<GetObjectFn>(2)(inst, out list));
			return list;
		}

		/// <returns>A program list.</returns>
		public IntPtr FindSuspiciousPrograms(IntPtr inst)
		{
			IntPtr list;
			Check(Slot<GetObjectFn>(3)(inst, out list));
			return list;
		}

		/// <summary>
		/// Carries out the action set on each program of the list.
		/// </summary>
		public void RemovePrograms(IntPtr inst, IntPtr program_list)
		{ Check(Slot<ObjectFn>(4)(inst, program_list)); }

		public void RestorePrograms(IntPtr inst, IntPtr program_list)
		{ Check(Slot<ObjectFn>(5)(inst, program_list)); }

		public void SaveUndoInfo(IntPtr inst, IntPtr program_list, String file)
		{ Check(Slot<ObjectFileFn>(6)(inst, program_list, file)); }

		/// <returns>The program list saved in the file.</returns>
		public IntPtr DeserializePrograms(IntPtr inst, String file)
		{
			IntPtr list;
			Check(Slot<FileGetObjectFn>(7)(inst, file, out list));
			return list;
		}

		public void CheckForUpdates(IntPtr inst)
		{ Check(Slot<NoArgFn>(8)(inst)); }

		public Int32 GetDefStatus(IntPtr inst)
		{
			Int32 value;
			Check(Slot<GetInt32Fn>(9)(inst, out value));
			return value;
		}

		/// <returns>A collection describing the definitions.</returns>
		public IntPtr GetDefinitions(IntPtr inst, String name)
		{
			IntPtr collection;
			Check(Slot<FileGetObjectFn>(10)(inst, name, out collection));
			return collection;
		}
	}

	/// <summary>
	/// IID.ProgramList and IID.SideEffectList: a read-only list of engine objects.
	/// </summary>
	public class VObjectList : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetInt32Fn(IntPtr inst, out Int32 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetItemFn(IntPtr inst, Int32 index, out IntPtr item);

		internal override Int32 SlotCount { get { return 2; } }

		public Int32 GetCount(IntPtr inst)
		{
			Int32 count;
			Check(Slot<GetInt32Fn>(0)(inst, out count));
			return count;
		}

		/// <returns>The item at <paramref name="index"/>, with one reference.</returns>
		public IntPtr GetItem(IntPtr inst, Int32 index)
		{
			IntPtr item;
			Check(Slot<GetItemFn>(1)(inst, index, out item));
			return item;
		}
	}

	/// <summary>
	/// IID.Program: one program the engine found.
	/// </summary>
	public class VProgram : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetInt32Fn(IntPtr inst, out Int32 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode SetInt32Fn(IntPtr inst, Int32 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetObjectFn(IntPtr inst, out IntPtr obj);

		internal override Int32 SlotCount { get { return 9; } }

		public Int32 GetProgramType(IntPtr inst)
		{ return GetInt32(0, inst); }

		/// <returns>An engine string.</returns>
		public IntPtr GetTarget(IntPtr inst)
		{ return GetObject(1, inst); }

		public Int32 GetDisposition(IntPtr inst)
		{ return GetInt32(2, inst); }

		public Int32 GetReason(IntPtr inst)
		{ return GetInt32(3, inst); }

		public Int32 GetRecommendedAction(IntPtr inst)
		{ return GetInt32(4, inst); }

		public Int32 GetAction(IntPtr inst)
		{ return GetInt32(5, inst); }

		public void SetAction(IntPtr inst, Int32 action)
		{ Check(Slot<SetInt32Fn>(6)(inst, action)); }

		/// <summary>
		/// The program's file; fails for a program that is not a file (a registry setting, ...).
		/// </summary>
		public IntPtr AsFileTarget(IntPtr inst)
		{ return GetObject(7, inst); }

		/// <returns>A side effect list.</returns>
		public IntPtr GetSideEffects(IntPtr inst)
		{ return GetObject(8, inst); }

		private Int32 GetInt32(Int32 slot, IntPtr inst)
		{
			Int32 value;
			Check(Slot<GetInt32Fn>(slot)(inst, out value));
			return value;
		}

		private IntPtr GetObject(Int32 slot, IntPtr inst)
		{
			IntPtr obj;
			Check(Slot<GetObjectFn>(slot)(inst, out obj));
			return obj;
		}
	}

	/// <summary>
	/// IID.SideEffect: one change belonging to a program.
	/// </summary>
	public class VSideEffect : VTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetInt32Fn(IntPtr inst, out Int32 value);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate SmrReturnCode GetObjectFn(IntPtr inst, out IntPtr obj);

		internal override Int32 SlotCount { get { return 2; } }

		public Int32 GetSideEffectType(IntPtr inst)
		{
			Int32 value;
			Check(Slot<GetInt32Fn>(0)(inst, out value));
			return value;
		}

		/// <returns>An engine string.</returns>
		public IntPtr GetTarget(IntPtr inst)
		{
			IntPtr obj;
			Check(Slot<GetObjectFn>(1)(inst, out obj));
			return obj;
		}
	}

	/// <summary>
	/// The classes and interfaces of the scanning objects, beside those of OBJID and IID.
	/// </summary>
	public static class SmrScanIds
	{
		public static Guid ObjidSmr = new Guid("D9F1A83E-CBE7-47AA-882B-0E34A7C8F230");
		public static Guid IidSmr = new Guid("C5EBBC76-CFAC-4B82-B876-B7845BB3043B");
	}
}
