/*
 * Wraps a native capture-capabilities response pointer, reading its status and video capabilities
 * through the VideoManager C bindings and releasing it through the base holder's dispose hook.
 */
using System;
using System.Runtime.InteropServices;

using C = GooglePlayGames.Native.Cwrapper.VideoManager;
using Status = GooglePlayGames.Native.Cwrapper.CommonErrorStatus;

namespace GooglePlayGames.Native.PInvoke
{
	internal class GetCaptureCapabilitiesResponse : BaseReferenceHolder
	{
		internal GetCaptureCapabilitiesResponse(IntPtr selfPointer)
			: base(selfPointer)
		{
		}

		protected override void CallDispose(HandleRef selfPointer)
		{
			C.VideoManager_GetCaptureCapabilitiesResponse_Dispose(SelfPtr());
		}

		internal Status.ResponseStatus GetStatus()
		{
			return C.VideoManager_GetCaptureCapabilitiesResponse_GetStatus(SelfPtr());
		}

		internal bool RequestSucceeded()
		{
			// Positive ResponseStatus values count as success; zero and negative values count as
			// failure.
			return GetStatus() > 0;
		}

		internal NativeVideoCapabilities GetData()
		{
			return NativeVideoCapabilities.FromPointer(
				C.VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(SelfPtr()));
		}

		internal static GetCaptureCapabilitiesResponse FromPointer(IntPtr pointer)
		{
			// A zero native pointer yields null rather than a wrapper, so callers must check the
			// result before using it.
			if ( pointer.Equals(IntPtr.Zero) )
			{
				return null;
			}
			return new GetCaptureCapabilitiesResponse(pointer);
		}
	}
}
