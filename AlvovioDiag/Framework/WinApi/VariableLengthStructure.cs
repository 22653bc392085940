using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// How the unmanaged block of a <see cref="VariableLengthStructure{T}"/> is allocated.
	/// </summary>
	public enum VLSMemoryBlockType
	{
		HGlobal,
		CoTaskMem
	}

	/// <summary>
	/// A native structure of variable length: a fixed part <typeparamref name="T"/> followed by
	/// variable data (such as strings) that the fixed part refers to by offset.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The structure is kept in managed form, <see cref="Header"/> and the properties of the
	/// subclass, and in an unmanaged block that native calls get through the conversion to
	/// IntPtr. The conversion writes the fixed part and, through
	/// <see cref="CopyVariableDataToUnmanaged"/>, the variable data to the block.
	/// </para>
	/// <para>
	/// A native call may change the block, so after a conversion the managed form is read back
	/// from the block the next time it is read (<see cref="CheckDirty"/>): the fixed part, then
	/// the variable data through <see cref="CopyVariableDataFromUnmanaged"/>. Setting a
	/// property (<see cref="SetDirty"/>) makes the managed values the ones written next.
	/// </para>
	/// </remarks>
	public abstract class VariableLengthStructure<T> : IDisposable where T : struct
	{
		/// <summary>
		/// Holds the fixed part, so that its fields can be set in place: <c>Header.t.Field = x</c>.
		/// </summary>
		public sealed class FixedPart
		{
			public T t;
		}

		private readonly FixedPart _header = new FixedPart();
		private readonly Int32 _fixed_size;
		private readonly VLSMemoryBlockType _block_type;
		private IntPtr _block = IntPtr.Zero;
		private Int32 _block_size = 0;

		/// <summary>
		/// The offset just past the last variable data written.
		/// </summary>
		private Int32 _write_end;

		/// <summary>
		/// The block has been handed out since the managed form was last read from it.
		/// </summary>
		private Boolean _block_handed_out = false;

		/// <summary>
		/// <paramref name="size"/> is the size of the unmanaged block in bytes, at least the fixed
		/// part; a negative size lets the block grow to hold what is written.
		/// </summary>
		protected VariableLengthStructure(Int32 size, VLSMemoryBlockType block_type)
		{
			_block_type = block_type;
			_fixed_size = size;
			_write_end = FirstAvailableOffset;
			EnsureSize(Math.Max(size, FirstAvailableOffset));
		}

		~VariableLengthStructure()
		{
			Free();
		}

		/// <summary>
		/// Gets the fixed part.
		/// </summary>
		public FixedPart Header
		{
			get { CheckDirty(); return _header; }
		}

		/// <summary>
		/// Gets the offset where the variable data starts: the size of the fixed part.
		/// </summary>
		protected Int32 FirstAvailableOffset
		{
			get { return Marshal.SizeOf(typeof(T)); }
		}

		/// <summary>
		/// Reads the variable data of the block into the managed properties.
		/// </summary>
		protected abstract void CopyVariableDataFromUnmanaged();

		/// <summary>
		/// Writes the managed properties to the block as variable data, and their offsets to
		/// the fixed part; the fixed part is written to the block afterwards.
		/// </summary>
		protected abstract void CopyVariableDataToUnmanaged();

		/// <summary>
		/// Writes the structure to its unmanaged block and returns the block, for a native call.
		/// The block belongs to the structure and lives until it is disposed.
		/// </summary>
		public static explicit operator IntPtr(VariableLengthStructure<T> structure)
		{
			return structure.ToUnmanaged();
		}

		/// <summary>
		/// Reads the managed form back from the block if the block was handed out since.
		/// </summary>
		protected void CheckDirty()
		{
			if (_block_handed_out)
			{
				_block_handed_out = false;
				_header.t = (T)Marshal.PtrToStructure(_block, typeof(T));
				CopyVariableDataFromUnmanaged();
			}
		}

		/// <summary>
		/// Marks the managed values as newer than the block. The fixed part is still read back
		/// first, so what a native call wrote there is kept.
		/// </summary>
		protected void SetDirty()
		{
			if (_block_handed_out)
			{
				_block_handed_out = false;
				_header.t = (T)Marshal.PtrToStructure(_block, typeof(T));
			}
		}

		/// <summary>
		/// Reads a UTF-16 string at an offset of the block; a negative
		/// <paramref name="length"/> reads up to the terminating null.
		/// </summary>
		/// <returns>The string, or null if the offset is not in the variable data.</returns>
		protected String ReadUnicodeStringAt(Int32 offset, Int32 length)
		{
			if (offset < FirstAvailableOffset || offset >= _block_size)
				return null;

			Int32 max_chars = (_block_size - offset) / 2;
			if (length < 0)
			{
				for (length = 0; length < max_chars; length++)
				{
					if (Marshal.ReadInt16(_block, offset + 2 * length) == 0)
						break;
				}
			}

			return Marshal.PtrToStringUni(new IntPtr(_block.ToInt64() + offset), Math.Min(length, max_chars));
		}

		/// <summary>
		/// Writes a string as UTF-16 at an offset of the block, null-terminated if
		/// <paramref name="null_terminate"/>; a null string writes nothing but the terminator.
		/// </summary>
		/// <returns>The offset just past what was written.</returns>
		protected Int32 WriteUnicodeStringAt(Int32 offset, String s, Boolean null_terminate)
		{
			Byte[] bytes = Encoding.Unicode.GetBytes((s ?? "") + (null_terminate ? "\0" : ""));
			EnsureSize(offset + bytes.Length);
			Marshal.Copy(bytes, 0, new IntPtr(_block.ToInt64() + offset), bytes.Length);
			_write_end = offset + bytes.Length;
			return _write_end;
		}

		/// <summary>
		/// Writes a string just past the last one written.
		/// </summary>
		/// <returns>The offset just past what was written.</returns>
		protected Int32 WriteUnicodeString(String s, Boolean null_terminate)
		{
			return WriteUnicodeStringAt(_write_end, s, null_terminate);
		}

		public void Dispose()
		{
			Free();
			GC.SuppressFinalize(this);
		}

		private IntPtr ToUnmanaged()
		{
			if (_block == IntPtr.Zero)
				throw new ObjectDisposedException(GetType().Name);

			CheckDirty();
			_write_end = FirstAvailableOffset;
			CopyVariableDataToUnmanaged();
			Marshal.StructureToPtr(_header.t, _block, false);
			_block_handed_out = true;
			return _block;
		}

		/// <summary>
		/// Makes the block at least <paramref name="size"/> bytes; new bytes are zero.
		/// </summary>
		private void EnsureSize(Int32 size)
		{
			if (size <= _block_size)
				return;
			if (_fixed_size >= 0 && _block != IntPtr.Zero)
				throw new ArgumentOutOfRangeException("size", "The data does not fit in the " + _fixed_size + " bytes of the structure.");

			if (_block == IntPtr.Zero)
				_block = (_block_type == VLSMemoryBlockType.HGlobal) ? Marshal.AllocHGlobal(size) : Marshal.AllocCoTaskMem(size);
			else
				_block = (_block_type == VLSMemoryBlockType.HGlobal) ? Marshal.ReAllocHGlobal(_block, new IntPtr(size)) : Marshal.ReAllocCoTaskMem(_block, size);

			for (Int32 i = _block_size; i < size; i++)
				Marshal.WriteByte(_block, i, 0);
			_block_size = size;
		}

		private void Free()
		{
			if (_block != IntPtr.Zero)
			{
				if (_block_type == VLSMemoryBlockType.HGlobal)
					Marshal.FreeHGlobal(_block);
				else
					Marshal.FreeCoTaskMem(_block);
				_block = IntPtr.Zero;
				_block_size = 0;
			}
		}
	}
}
