/*
 * Declares P/Invoke bindings to native XPI libraries. LocalXPI and LocalTripXPI bind the same two
 * exports, TdbXmlApi and TdbXmlRelease, to different DLLs and tag each with a LocalXPIver value,
 * so a caller selects a library by choosing the class. TdbXmlApi takes a request byte array and
 * returns a native response pointer through an out parameter. InnerXPI reads the native kernel
 * version.
 */
using System;
using System.Runtime.InteropServices;

/*
 * This class is part of LIMITED library for working with encrypted
 * XPI messages and is not the complete XPI implementation.
 */
namespace TelraNo.Trip.Obsaria.Comms {
	internal class LocalXPI {
		public const String DllName = "xpi.dll";
		public const LocalXPIver XpiVer = LocalXPIver.XPI;

		/// <summary>
		/// The out pointer refers to native memory, and TdbXmlRelease takes such a response
		/// pointer.
		/// </summary>
		[DllImport(DllName, EntryPoint = "TdbXmlApi", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi)]
		public static extern int TdbXmlApi([MarshalAs(UnmanagedType.LPArray)] byte[] request, out IntPtr response);

		[DllImport(DllName, EntryPoint = "TdbXmlRelease", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi)]
		public static extern int TdbXmlRelease(IntPtr response);
	}

	// Alternative local encryption XPI library
	internal class LocalTripXPI {
		public const String DllName = "tripxpi.dll";
		public const LocalXPIver XpiVer = LocalXPIver.TripXPI;

		[DllImport(DllName, EntryPoint = "TdbXmlApi", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi)]
		public static extern int TdbXmlApi([MarshalAs(UnmanagedType.LPArray)] byte[] request, out IntPtr response);

		[DllImport(DllName, EntryPoint = "TdbXmlRelease", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi)]
		public static extern int TdbXmlRelease(IntPtr response);
	}

	internal class InnerXPI {
		// this is "local" XPI library
		public const String DllName = "xpi.dll";

		[DllImport(InnerXPI.DllName, CallingConvention = CallingConvention.Winapi)]
		public static extern int TdbKernelVersion(ref int vmaj, ref int vmin, ref int vsvc, ref int reserved);

		internal int[] KernelVersion {
			get {
				int vmaj = 0;
				int vmin = 0, vsvc = 0, reserved = 0;
				int[] kver = new int[4];
				int rc = TdbKernelVersion(ref vmaj, ref vmin, ref vsvc, ref reserved);
				// The version is filled in only when the low bit of the return code is set: rc 1
				// or 3 fills it, while rc 0 or 2 leaves all four entries zero.
				if((rc & 0x01) != 0) {
					kver[0] = vmaj;
					kver[1] = vmin;
					kver[2] = vsvc;
					kver[3] = reserved;
				}
				return kver;
			}
		}
	}
}
