using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// Static class that exposes functionality related to the CPU.
	/// </summary>
	public static class Cpu
	{
		/// <summary>
		/// Gets the logical processor information about the system.
		/// </summary>
		/// <returns></returns>
		public static List<SystemLogicalProcessorInformation> GetLogicalProcessorInformation()
		{
			UInt32 ReturnedLength = 0;
			// With a null buffer the call fails and sets ReturnedLength to the bytes needed.
			// SetLastError = true on the import is what makes the 122 check below meaningful.
			_internals.GetLogicalProcessorInformation(null, ref ReturnedLength); // first call to find out required size

			// Any other error, or a failed second call, returns null rather than an empty list, so
			// callers must test for null.
			if (Marshal.GetLastWin32Error() == 122) // ERROR_INSUFFICIENT_BUFFER = (0x0122) 122 (get that define for any sane language!)
			{
				// allocate buffer & do real call this time
				byte[] buffer = new byte[ReturnedLength];
				if (_internals.GetLogicalProcessorInformation(buffer, ref ReturnedLength))
				{
					// correct way to calcluate result size:
					// (divide by # of bytes inside SYSTEM_LOGICAL_PROC_INFO)
					//
					// That means: (taking 32-bit as example)
					//        PVOID = 4
					//        DWORD = 4
					//        LOGICAL_PROCESSOR_RELATIONSHIP relationship = 4
					//        4x DWORD reserved = 16

					//  Need to add up to a total of 24.

					// Then alignment kicks in: Since the union member contains both a 64bit
					// alignment requirement and a pointer alignment requirement, on 32Bit, 
					// size is padded to be a multiple of this alignment,
					// which means it will be the multiple of 8 pretty much always.
					//
					// Previously, our calculation was
					//            (int)ReturnedLength/(sizeof(long) * 2)
					// which did nothing 50% of the time (when MS sneaks in the 4 bytes
					// padding to get total to 24 bytes)
					//
					// So, now with using a byte array containing the raw data & reading N
					// SYSTEM_LOGICAL_PROC_INFOs out no matter what, all is well...
					// 
					// That also means, we will never read off the end of the array...
					int offset = 0;
					List<SystemLogicalProcessorInformation> info = new List<SystemLogicalProcessorInformation>();
					// The stride here is fixed, unlike the Ex variant, which reads each entry's
					// own size.
					while (offset < ReturnedLength)
					{
						info.Add(new SystemLogicalProcessorInformation(buffer, offset));
						offset += SizeOfSystemLogicalProcessorInformation;
					}
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the logical processor information about the system.
		/// </summary>
		/// <returns></returns>
		public static List<SystemLogicalProcessorInformationEx> GetLogicalProcessorInformationEx(LogicalProcessorRelationship RelationshipType)
		{
			UInt32 ReturnedLength = 0;
			// Uses the same two-call pattern: a size query, error 122, then the real call. Any
			// failure returns null.
			_internals.GetLogicalProcessorInformationEx(RelationshipType, null, ref ReturnedLength); // first call to find out required size

			if (Marshal.GetLastWin32Error() == 122) // ERROR_INSUFFICIENT_BUFFER = (0x0122) 122 (get that define for any sane language!)
			{
				// allocate buffer & do real call this time
				byte[] buffer = new byte[ReturnedLength];
				if (_internals.GetLogicalProcessorInformationEx(RelationshipType, buffer, ref ReturnedLength))
				{
					int offset = 0;
					List<SystemLogicalProcessorInformationEx> info = new List<SystemLogicalProcessorInformationEx>();
					while (offset < ReturnedLength)
					{
						info.Add(new SystemLogicalProcessorInformationEx(buffer, offset));
						// Ex entries differ in length by relationship type. Each begins with a
						// Relationship DWORD, with a Size DWORD at offset + 4, and Size is the
						// step to the next entry.
						offset += BitConverter.ToInt32(buffer, offset + 4);
					}
					return info;
				}
			}
			return null;
		}


		/// <summary>
		/// Contains logical processor information.
		/// </summary>
		public class SystemLogicalProcessorInformation
		{
			/// <summary>
			/// Offsets follow the process bitness: the mask is at 0, the relationship at
			/// UIntPtr.Size, and the union at 2 * UIntPtr.Size (8 on 32-bit, 16 on 64-bit).
			/// </summary>
			internal SystemLogicalProcessorInformation(byte[] b, int offset)
			{
				if (UIntPtr.Size == 4)
				{
					this.ProcessorMask = (UIntPtr)BitConverter.ToUInt32(b, offset);
				}
				else
				{
					this.ProcessorMask = (UIntPtr)BitConverter.ToUInt64(b, offset);
				}

				this.Relationship = (Cpu.LogicalProcessorRelationship)BitConverter.ToUInt32(b, offset + UIntPtr.Size);
				switch (this.Relationship)
				{
					case LogicalProcessorRelationship.RelationProcessorCore: //only seems to work with Vista+
						// Bit 0 of the first union byte is the core's flags byte. For other
						// relationship types, IsHyperthreaded stays false.
						this.IsHyperthreaded = (b[offset + 2 * UIntPtr.Size] & 0x1) == 1;
						break;
					default:
						break;
				}
			}


			/// <summary>
			/// A bitmask that represents the processor affinity of all processors affected by the relationship (the specified member within the Relationship field).
			/// </summary>
			public UIntPtr ProcessorMask
			{
				get;
				private set;
			}


			/// <summary>
			/// Contains the relationship type of this processors.
			/// </summary>
			public Cpu.LogicalProcessorRelationship Relationship
			{
				get;
				private set;
			}
			
			/// <summary>
			/// A processor is able to run more than 1 thread per core (hyperthreading)
			/// </summary>
			public bool IsHyperthreaded
			{
				get;
				private set;
			}
		}


		/// <summary>
		/// Processor groups allow the system to be subdivided into smaller fluid
		/// groups of processors.  Processes and threads always specify accessible
		/// processors in terms of the larger groupsCondition{GROUP_AFFINITY} to which
		/// they belong.
		/// </summary>
		public class GroupAffinity
		{
			internal GroupAffinity(byte[] b, int offset, int index)
			{
				offset += (index * (8 + UIntPtr.Size));
				// The mask width follows the process bitness, and Group comes directly after it,
				// at offset + 4 or + 8.
				if (UIntPtr.Size == 4)
				{
					this.Mask = (UIntPtr)BitConverter.ToUInt32(b, offset);
				}
				else
				{
					this.Mask = (UIntPtr)BitConverter.ToUInt64(b, offset);
				}
				this.Group = BitConverter.ToUInt16(b, offset + UIntPtr.Size);
			}

			/// <summary>
			/// An affinity made from a group number and a mask, e.g. one read back from the
			/// database.
			/// </summary>
			public GroupAffinity(int group, ulong bitmask)
			{
				this.Group = (UInt16)group;
				this.Bitmask = bitmask;
			}

			/// <summary>
			/// Mask as a 64-bit number. A 32-bit process can only hold the low 32 bits.
			/// </summary>
			public ulong Bitmask
			{
				get { return Mask.ToUInt64(); }
				set { Mask = (UIntPtr)value; }
			}

			/// <summary>
			/// Group and mask, e.g. "0:0000000000000003".
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0}:{1:X16}", Group, Bitmask);
			}
			

			/// <summary>
			/// Indicates the affinity of the corresponding object for the processors in group Group.
			/// </summary>
			public UIntPtr Mask
			{
				get;
				private set;
			}


			/// <summary>
			/// Specifies the processor group to which this affinity applies.
			/// </summary>
			public UInt16 Group
			{
				get;
				private set;
			}
		}


		/// <summary>
		/// Along with any changes to the group configuration that occur at runtime,
		/// the initial group configuration for the system is also subject to change
		/// across system restarts.Unlike with NUMA node and cache IDs, no
		/// guarantee is made that group IDs will be persistent across restarts...
		/// </summary>
		public class ProcessorGroupInfo
		{
			public Byte MaximumProcessorCount;
			public Byte ActiveProcessorCount;
			public UIntPtr ActiveProcessorMask;

			internal ProcessorGroupInfo(byte[] b, int offset, int index)
			{
				// Each group entry holds two count bytes, reserved bytes up to 40, then the
				// pointer-sized mask. Entries are therefore 44 bytes apart on 32-bit and 48 on
				// 64-bit; on 64-bit, index 2 starts at offset + 96.
				offset += (index * (40 + UIntPtr.Size));
				this.MaximumProcessorCount = b[offset];
				this.ActiveProcessorCount = b[offset + 1];
				if (UIntPtr.Size == 4)
				{
					this.ActiveProcessorMask = (UIntPtr)BitConverter.ToUInt32(b, offset + 40);
				}
				else
				{
					this.ActiveProcessorMask = (UIntPtr)BitConverter.ToUInt64(b, offset + 40);
				}
			}
		}


		/// <summary>
		/// Contains information about processor relationships that can occur between processors.
		/// </summary>
		public class ProcessorRelationship
		{
			internal ProcessorRelationship(byte[] b, int offset)
			{
				Flags = b[offset];
				// The Flags byte is at 0, the GroupCount WORD at 22, and the GroupAffinity array
				// starts at 24. A count of zero gives an empty GroupMask, not null.
				UInt16 count = BitConverter.ToUInt16(b, offset + 22);
				GroupMask = new GroupAffinity[count];
				for (int i = 0; i < count; i++)
				{
					GroupMask[i] = new GroupAffinity(b, offset + 24, i);
				}
			}
			

			/// <summary>
			/// One flag has been defined thus far and is indicated by the LTP_PC_SMT bit flag (0x1).
			/// This flag indicates that processors in the bitmask share a processor core.
			/// Hyper-threaded processors set the LTP_PC_SMT flag (0x1)
			/// while processors that are part of the same processor package but do not share the same processor core
			/// (multicore processors, for example) do not have the flag set.
			/// </summary>
			public byte Flags
			{
				get;
				private set;
			}
			

			/// <summary>
			/// Provides affinity masks for groups of processors to which the processor relationship is restricted.
			/// The processor relationship cannot span multiple groups.
			/// </summary>
			public GroupAffinity[] GroupMask
			{
				get;
				private set;
			}
		}


		/// <summary>
		/// Describes a relationship between processors and NUMA nodes.
		/// </summary>
		public class NumaNodeRelationship
		{
			internal NumaNodeRelationship(byte[] b, int offset)
			{
				// NodeNumber is a DWORD at 0, followed by reserved bytes to 24, then one
				// GroupAffinity. Only index 0 is read.
				NodeNumber = BitConverter.ToUInt32(b, offset);
				GroupMask = new GroupAffinity(b, offset + 24, 0);
			}
			

			/// <summary>
			/// The NUMA node number.
			/// </summary>
			public UInt32 NodeNumber
			{
				get;
				private set;
			}


			/// <summary>
			/// Affinity mask for all processors that are set to this NUMA node.
			/// </summary>
			public GroupAffinity GroupMask
			{
				get;
				private set;
			}

		}


		/// <summary>
		/// Describes a relationship between processors
		/// that share a significant level of cache memory.
		/// </summary>
		public class CacheRelationship
		{
			internal CacheRelationship(byte[] b, int offset)
			{
				// Offsets are Level 0, Associativity 1, LineSize 2, CacheSize 4 and Type 8, then
				// reserved bytes up to 32, then one GroupAffinity.
				Level = b[offset];
				Associativity = b[offset + 1];
				LineSize = BitConverter.ToUInt16(b, offset + 2);
				CacheSize = BitConverter.ToUInt32(b, offset + 4);
				Type = (ProcessorCacheType)BitConverter.ToUInt32(b, offset + 8);
				GroupMask = new GroupAffinity(b, offset + 32, 0);
			}
			

			/// <summary>
			/// The cache level.
			/// </summary>
			public Byte Level
			{
				get;
				private set;
			}
			
			
			/// <summary>
			/// The cache associativity.  If this member is CACHE_FULLY_ASSOCIATIVE (0xFF), the cache is fully associative.
			/// </summary>
			public Byte Associativity
			{
				get;
				private set;
			}
			

			/// <summary>
			/// The cache line size, in bytes.
			/// </summary>
			public UInt16 LineSize
			{
				get;
				private set;
			}
			
			
			/// <summary>
			/// The cache size, in bytes.
			/// </summary>
			public UInt32 CacheSize
			{
				get;
				private set;
			}
			
			
			/// <summary>
			/// Type of cache.
			/// </summary>
			public ProcessorCacheType Type
			{
				get;
				private set;
			}
			

			/// <summary>
			/// Affinity mask that specifies the processors that share the cache. 
			/// </summary>
			public GroupAffinity GroupMask
			{
				get;
				private set;
			}
		}


		/// <summary>
		/// Describes a relationship between groups.
		/// There is a table for each type
		/// PROCESSOR_RELATIONSHIP NUMA_NODE_RELATIONSHIP CACHE_RELATIONSHIP GROUP_RELATIONSHIP all
		/// have a different memory layout!
		/// </summary>
		public class GroupRelationship
		{
			internal GroupRelationship(byte[] b, int offset)
			{
				// The two counts are at 0 and 2, and group entries start at 24. The array holds
				// ActiveGroupCount entries, not MaximumGroupCount.
				MaximumGroupCount = BitConverter.ToUInt16(b, offset);
				ActiveGroupCount = BitConverter.ToUInt16(b, offset + 2);
				GroupInfo = new ProcessorGroupInfo[ActiveGroupCount];
				for (int i = 0; i < ActiveGroupCount; i++)
				{
					GroupInfo[i] = new ProcessorGroupInfo(b, offset + 24, i);
				}
			}


			/// <summary>
			/// Maximum number of groups supported by the operating system.
			/// </summary>
			public UInt16 MaximumGroupCount
			{
				get;
				private set;
			}
			

			/// <summary>
			/// Number of active groups in the system.
			/// </summary>
			public UInt16 ActiveGroupCount
			{
				get;
				private set;
			}
			

			/// <summary>
			/// Array of structures.
			/// </summary>
			public ProcessorGroupInfo[] GroupInfo
			{
				get;
				private set;
			}
		}


		/// <summary>
		/// Contains information about the relationships of logical processors and related hardware.
		/// </summary>
		public class SystemLogicalProcessorInformationEx
		{
			internal SystemLogicalProcessorInformationEx(byte[] b, int offset)
			{
				// Entry data starts at offset + 8, past the Relationship and Size DWORDs. Only the
				// property matching Relationship is set and the others stay null; an unlisted
				// value sets none of them.
				Relationship = (Cpu.LogicalProcessorRelationship)BitConverter.ToUInt32(b, offset);
				switch (Relationship)
				{
					case LogicalProcessorRelationship.RelationProcessorCore:
						// Core and package entries share one layout, and both fill Processor.
						Processor = new ProcessorRelationship(b, offset + 8);
						break;
					case LogicalProcessorRelationship.RelationProcessorPackage:
						Processor = new ProcessorRelationship(b, offset + 8);
						break;
					case LogicalProcessorRelationship.RelationNumaNode:
						NumaNode = new NumaNodeRelationship(b, offset + 8);
						break;
					case LogicalProcessorRelationship.RelationCache:
						Cache = new CacheRelationship(b, offset + 8);
						break;
					case LogicalProcessorRelationship.RelationGroup:
						Group = new GroupRelationship(b, offset + 8);
						break;
				}
			}
			

			/// <summary>
			/// Indicates the relationship type of the current entry in the logical processor information list.
			/// </summary>
			public Cpu.LogicalProcessorRelationship Relationship
			{
				get;
				private set;
			}
			

			public ProcessorRelationship Processor
			{
				get;
				private set;
			}


			public NumaNodeRelationship NumaNode
			{
				get;
				private set;
			}


			public CacheRelationship Cache
			{
				get;
				private set;
			}


			public GroupRelationship Group
			{
				get;
				private set;
			}
		}


		/// <summary>
		/// The type of relationship between processors in the SYSTEM_LOGICAL_PROCESSOR_INFORMATION_EX structure.
		/// </summary>
		public enum LogicalProcessorRelationship
		{
			RelationProcessorCore = 0,
			RelationNumaNode = 1,
			RelationCache = 2,
			RelationProcessorPackage = 3,
			RelationGroup = 4,
			/// <summary>
			/// RelationAll is only a query filter asking for every kind. Each returned entry names
			/// a concrete kind.
			/// </summary>
			RelationAll = 0xffff,
		}


		/// <summary>
		/// Specifies the cache type.
		/// </summary>
		public enum ProcessorCacheType
		{
			/// <summary>
			/// Values 0 to 3 are implicit and cast straight from the native DWORD, so the order
			/// must not change.
			/// </summary>
			CacheUnified,
			CacheInstruction,
			CacheData,
			CacheTrace
		}


		/// <summary>
		/// A pointer-sized mask, a 4-byte relationship padded to pointer size, then a 16-byte
		/// union. That is 4+4+16 = 24 on 32-bit and 8+4+4+16 = 32 on 64-bit, equal to 16 + 2 *
		/// UIntPtr.Size.
		/// </summary>
		static private int SizeOfSystemLogicalProcessorInformation = 16 + 2 * UIntPtr.Size;


		/// <summary>
		/// Static sub class that holds the native /p-invoke members.
		/// </summary>
		static class _internals
		{
			/// <summary>
			/// Retrieves logical processor information about all of the logical processors in the relationship set specified by RelationshipType.
			/// </summary>
			/// <param name="Buffer"></param>
			/// <param name="ReturnLength"></param>
			/// <returns></returns>
			[DllImport("kernel32.dll", SetLastError = true)]
			public static extern bool GetLogicalProcessorInformation(byte[] Buffer, ref UInt32 ReturnLength);


			/// <summary>
			/// SetLastError = true is what makes the GetLastWin32Error check after the size query
			/// valid.
			/// </summary>
			[DllImport("kernel32.dll", SetLastError = true)]
			public static extern bool GetLogicalProcessorInformationEx(LogicalProcessorRelationship RelationshipType, byte[] Buffer, ref UInt32 ReturnedLength);
		}

	}








}
