/*
 * Native cdecl signature for download status codes; message arrives as a raw pointer for the
 * receiver to read.
 */
using System;
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CallbackSoftwareDownloadStatus(IntPtr pt2Object, int index,
        SoftwareDownloadStatusCode code, IntPtr message);
}
