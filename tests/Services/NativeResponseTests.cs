/*
 * Builds fake native capture-capabilities responses in unmanaged memory and checks how
 * GetCaptureCapabilitiesResponse wraps them. A zero pointer gives null. Status 1 succeeds with
 * data, while statuses 0 and -2 fail with no data. Disposal is confirmed through the line Host
 * logs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GooglePlayGames.Native.PInvoke;
using UnityEngine;
using Xunit;

namespace Tests.Services
{
	public class NativeResponseTests
	{
		// A native capture-capabilities response: its status, then the capabilities pointer.
		static IntPtr Response (int status, IntPtr capabilities)
		{
			// Two pointer-sized slots: the int status at offset 0 and the capabilities pointer at
			// offset IntPtr.Size.
			IntPtr response = Marshal.AllocHGlobal (2 * IntPtr.Size);
			Marshal.WriteInt32 (response, status);
			Marshal.WriteIntPtr (response, IntPtr.Size, capabilities);
			return response;
		}

		[Fact]
		public void CaptureCapabilitiesResponseWrapsNativeResponse ()
		{
			Host.Reset ();
			List<string> log = new List<string> ();
			Host.Log = log.Add;
			Assert.Null (GetCaptureCapabilitiesResponse.FromPointer (IntPtr.Zero));

			IntPtr capabilities = Marshal.AllocHGlobal (8);
			using (GetCaptureCapabilitiesResponse ok = GetCaptureCapabilitiesResponse.FromPointer (Response (1, capabilities)))
			{
				Assert.True (ok.RequestSucceeded ());
				Assert.NotNull (ok.GetData ());
			}
			Assert.Equal (new[] { "GPG native: dispose capture capabilities response" }, log);
			// The capabilities block is freed only after the wrapper that points to it has been
			// disposed.
			Marshal.FreeHGlobal (capabilities);

			foreach (int status in new[] { 0, -2 })
			{
				using (GetCaptureCapabilitiesResponse failed = GetCaptureCapabilitiesResponse.FromPointer (Response (status, IntPtr.Zero)))
				{
					Assert.False (failed.RequestSucceeded ());
					Assert.Null (failed.GetData ());
				}
			}
		}
	}
}
