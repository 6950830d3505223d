// Stands in for the Google Play Games plugin's native layer as the capture-capabilities response
// wrapper calls it. A native response is a block of memory: the status (int) and then the pointer
// to the video capabilities; disposing it frees the block.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        /// <summary>The native status code: above zero the request succeeded.</summary>
        public enum ResponseStatus { }
    }

    public static class VideoManager
    {
        public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose( HandleRef self )
        {
            Debug.Log( "GPG native: dispose capture capabilities response" );
            Marshal.FreeHGlobal( self.Handle );
        }

        public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus( HandleRef self )
        {
            return (CommonErrorStatus.ResponseStatus)Marshal.ReadInt32( self.Handle );
        }

        public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities( HandleRef self )
        {
            return Marshal.ReadIntPtr( self.Handle, IntPtr.Size );
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>Holds a native pointer and releases it once, through CallDispose.</summary>
    public abstract class BaseReferenceHolder : IDisposable
    {
        HandleRef _self;

        protected BaseReferenceHolder( IntPtr pointer ) { _self = new HandleRef( this, pointer ); }

        protected abstract void CallDispose( HandleRef selfPointer );

        protected HandleRef SelfPtr()
        {
            if( _self.Handle == IntPtr.Zero )
                throw new InvalidOperationException( "Native object already disposed" );
            return _self;
        }

        public void Dispose()
        {
            if( _self.Handle != IntPtr.Zero )
            {
                CallDispose( _self );
                _self = new HandleRef( this, IntPtr.Zero );
            }
        }
    }

    public class NativeVideoCapabilities
    {
        NativeVideoCapabilities() { }

        public static NativeVideoCapabilities FromPointer( IntPtr pointer )
        {
            return pointer == IntPtr.Zero ? null : new NativeVideoCapabilities();
        }
    }
}
