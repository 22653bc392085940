using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.Win.SMR
{
	/// <summary>
	/// The entry points of the native SMR engine library.
	/// </summary>
	/// <remarks>
	/// The library exports one function, <see cref="SmrCreateObject"/>; everything else is a
	/// method of the objects it creates (see <see cref="SymBase"/>). Calls are stdcall, strings
	/// are UTF-16 and BOOLs are 32-bit.
	/// </remarks>
	public static class Invoke
	{
		public const String SmrDll = "SmrEngine.dll";

		/// <summary>
		/// A progress message of the engine; the text and parameter are UTF-16 strings or zero.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void ProgressFn(IntPtr cookie, SmrStatusCode code, IntPtr messageText, IntPtr messageParam, SmrReturnCode result);

		/// <summary>
		/// Gets the function pointer the engine calls for progress messages. The pointer lives
		/// only as long as the delegate, which the caller must keep alive.
		/// </summary>
		public static IntPtr CreateProgressCallback(ProgressFn callback)
		{
			return Marshal.GetFunctionPointerForDelegate(callback);
		}

		/// <summary>
		/// Creates an object of class <paramref name="objid"/> (an <see cref="OBJID"/>) and
		/// returns its interface <paramref name="iid"/> (an <see cref="IID"/>) with one reference.
		/// </summary>
		[DllImport(SmrDll, CallingConvention = CallingConvention.StdCall)]
		internal static extern SmrReturnCode SmrCreateObject(ref Guid objid, ref Guid iid, out IntPtr instance);

		/// <summary>
		/// Throws the exception of a failure code; success codes are returned.
		/// </summary>
		internal static SmrReturnCode Check(SmrReturnCode result)
		{
			if ((Int32)result < 0)
				Marshal.ThrowExceptionForHR((Int32)result);
			return result;
		}
	}

	/// <summary>
	/// The classes of engine objects.
	/// </summary>
	public static class OBJID
	{
		public static Guid MemoryStream = new Guid("97275F4E-D2D4-4B25-BF61-C95B5188555B");
		public static Guid FileStream = new Guid("C4638574-CBE1-4221-A422-997DA8D51B66");
		public static Guid Digest = new Guid("C71A51A6-6E68-4091-AC7A-70690C9AB6E9");
		public static Guid ProxyConfiguration = new Guid("5350EF61-0323-49B7-991E-41180A3F3817");
		public static Guid HTTPDownload = new Guid("7180FF48-96FA-4F7B-83F8-1B11277081E6");
		public static Guid ReputationQuery = new Guid("259C7027-8D86-489E-9A66-7F8537DD8DC8");
		public static Guid SubmissionControl = new Guid("93BCF182-5398-4BA3-82AF-7ED6103FF19D");
		public static Guid SubmitData = new Guid("063910C6-D343-4C41-98D1-4727DE0E554C");
		public static Guid Collection = new Guid("C14B4D3A-FD15-4785-9023-2451A1B5A1AD");
	}

	/// <summary>
	/// The interfaces of engine objects, one per vtable wrapper (IID.Stream is VStream, ...).
	/// </summary>
	public static class IID
	{
		public static Guid Stream = new Guid("11684153-4B7F-4E1A-BD4C-0557DA053D9B");
		public static Guid FileStream = new Guid("55D9B38D-C4A3-4B86-A5C0-3E428EE54523");
		public static Guid Digest = new Guid("8FD7DFE0-A170-40DF-88EF-9993D55C1FCE");
		public static Guid ProxyConfiguration = new Guid("530EBC3C-F1CC-4DB9-907F-09316171C49A");
		public static Guid HTTPDownload = new Guid("12B30F10-8E99-4569-BF27-2DCAEA7613EC");
		public static Guid ReputationQuery = new Guid("81B9F689-97A6-43EB-A784-4A8275796CA2");
		public static Guid SubmissionControl = new Guid("D500DF1C-CD2B-4697-B8E9-A2AB9ED8074C");
		public static Guid SubmitData = new Guid("6F640241-EB37-448D-A6DA-4BB25326CF32");
		public static Guid Collection = new Guid("279A34FF-683F-4A96-8610-CA8B11F241F4");
	}
}
