/*
 * Builds a security attributes structure and copies it into unmanaged COM task memory so that its
 * address can be passed to native calls. Disposal frees that memory. On Windows CE nothing is
 * allocated and Pointer stays IntPtr.Zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Common
{
	public class ManagedSecurityAttributes : DisposableResourceBase
	{
		public IntPtr Pointer { get; private set; }

		public ManagedSecurityAttributes()
		{
			if (Environment.OSVersion.Platform != PlatformID.WinCE)
			{
				var attributes = SecurityAttributesBuilder.Build();
				// Allocates exactly nLength bytes, which Build sets to the marshaled size of
				// SecurityAttributes.
				Pointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(attributes.nLength);
				System.Runtime.InteropServices.Marshal.StructureToPtr(attributes, Pointer, false);
			}
		    Sync.FinishInitialization();
		}

		protected override void HandleDisposing()
		{
			if (Pointer != IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(Pointer);
			}
		}
	}
}
