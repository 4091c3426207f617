/*
 * Converts a native pointer to a long, used as a handle key.
 */
using System;
using Xamarin.Designer;
using Foundation;
using UIKit;

namespace MonoTouch.Design.Server
{
	static class IntPtrExtensions
	{
		public unsafe static long ToRawInt64 (this IntPtr ptr)
		{
			return (long)ptr.ToPointer ();
		}
	}
}
