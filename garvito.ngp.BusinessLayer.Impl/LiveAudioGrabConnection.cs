/*
 * Wraps a native audio-grabber connection to a sink endpoint, created through MMClient.dll in the
 * constructor and destroyed in Dispose.
 */
using System;
using System.Runtime.InteropServices;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{

    internal class LiveAudioGrabConnection : IDisposable
    {
        private const string MMClient_dll = "MMClient.dll";

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SinkEndpoint_CreateAudioGrabberConnection(IntPtr root, string sinkEndpointName, int deviceIndex, int volume);
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SinkEndpoint_DestroyAudioGrabberConnection(IntPtr connectionHandle);

        private IntPtr _connectionhandle;

        public LiveAudioGrabConnection(ICorbaRoot corbaRoot, string sinkEndpointName, int deviceIndex, int volume)
        {
            // A zero handle means the native call failed, so the constructor throws and no object
            // exists to be disposed.
            _connectionhandle = SinkEndpoint_CreateAudioGrabberConnection(corbaRoot.Handle, sinkEndpointName, deviceIndex, volume);

            if(_connectionhandle == IntPtr.Zero)
            {
                throw new InvalidOperationException("Can't initiate a connection");
            }
        }

        public void Dispose()
        {
            // The handle obtained in the constructor is passed back to the native destroy call.
            SinkEndpoint_DestroyAudioGrabberConnection(_connectionhandle);
        }
    }


}
