/*
 * Produces the security attributes used when a shared-memory section is created on the desktop.
 * The struct mirrors the native layout, and Build fills in its length and a descriptor converted
 * from an SDDL string.
 */
using System;
using System.Runtime.InteropServices;

namespace Velledex.PlatformComm.Infrastructure.Common
{
	public struct SecurityAttributes
	{
		public Int32 nLength;
		public IntPtr lpSecurityDescriptor;
		public Int32 bInheritHandle;
	}

	public static class SecurityAttributesBuilder
	{
		public static SecurityAttributes Build()
		{
			var attributes = new SecurityAttributes();

			attributes.nLength = Marshal.SizeOf(typeof(SecurityAttributes));
		    int securityDescriptorSize;
		    // The SDDL string sets a protected DACL that grants generic-all access, inherited by
		    // child objects and containers, to SYSTEM, built-in Administrators, interactive users
		    // and Everyone.
		    Native.ConvertStringSecurityDescriptorToSecurityDescriptor("D:P(A;OICI;GA;;;SY)(A;OICI;GA;;;BA)(A;OICI;GA;;;IU)(A;OICI;GA;;;WD)", 
                                                                       1,
                                                                       out attributes.lpSecurityDescriptor, 
                                                                       out securityDescriptorSize);

			return attributes;
		}
	}
}
