/*
 * Two layouts of the VirtualQuery result: one for 32-bit processes and Windows CE, and one for
 * 64-bit processes. Native.DetermineRegionSize chooses between them.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Common
{
	internal struct MemoryBasicInformation32
	{
		public IntPtr BaseAddress;
		public IntPtr AllocationBase;
		public int AllocationProtect;
		public int RegionSize;
		public int State;
		public int Protect;
		public int Type;
	}

	internal struct MemoryBasicInformation64
	{
		public long BaseAddress;
		public long AllocationBase;
		public int AllocationProtect;
		/// <summary>
		/// The padding fields put RegionSize at byte offset 24 and bring the struct to 48 bytes,
		/// the length Marshal.SizeOf reports to VirtualQuery.
		/// </summary>
		private readonly int __alignment1;
		public long RegionSize;
		public int State;
		public int Protect;
		public int Type;
		private readonly int __alignment2;
	}
}
