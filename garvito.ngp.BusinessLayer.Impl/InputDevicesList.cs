/*
 * Lists the audio input devices known to the native client library. Get creates a native list from
 * the CORBA root's handle and wraps each entry in a managed AudioCardInfo. That object copies the
 * id, the default flag and the name while the list is still alive. Leaving the using block
 * destroys the native list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    class InputDevicesList : IDisposable
    {
        const string MMClient_dll = "MMClient.dll";
        /// <summary>
        /// Native list handle; construction guarantees it is non-zero.
        /// </summary>
        IntPtr _deviceList = IntPtr.Zero;

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InputDevices_CreateList")]
        static extern IntPtr InputDevices_CreateList(IntPtr root);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InputDevices_GetCount")]
        static extern int InputDevices_GetCount(IntPtr list);

        /// <summary>
        /// Returns the struct by value, so DeviceInfo's field order and types must match the native
        /// layout.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InputDevices_GetDeviceInfo")]
        static extern DeviceInfo InputDevices_GetDeviceInfo(IntPtr list, int index);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InputDevices_DesctroyList")]
        static extern void InputDevices_DesctroyList(IntPtr list);

        /// <summary>
        /// Returns an empty list when the count is zero. It throws InvalidOperationException when
        /// the native list cannot be created.
        /// </summary>
        public static List<IAudioCardInfo> Get(ICorbaRoot root)
        {
            var result = new List<IAudioCardInfo>(); ;
            using (var list = new InputDevicesList(root))
            {
                // Count is a native call made again on each iteration.
                for (int i = 0; i < list.Count; i++)
                    result.Add(new AudioCardInfo(list.GetElement(i)));
            }
            return result;
        }

        private InputDevicesList(ICorbaRoot root)
        {
            _deviceList = InputDevices_CreateList(root.Handle);
            // Throwing from the constructor leaves no object, so Dispose is never called for a
            // failed create.
            if (_deviceList == IntPtr.Zero)
                throw new InvalidOperationException("Can't obtain input device list");
        }

        int Count { get { return InputDevices_GetCount(_deviceList); } }
        DeviceInfo GetElement(int index)
        {
            return InputDevices_GetDeviceInfo(_deviceList, index);
        }

        public void Dispose()
        {
            InputDevices_DesctroyList(_deviceList);
        }

        /// <summary>
        /// Holds a raw pointer to a UTF-16, null-terminated string; AsString reads it with
        /// PtrToStringUni, which gives null for a zero pointer.
        /// </summary>
        public struct StringWrapper
        {
            private System.IntPtr s;
            public string AsString { get { return Marshal.PtrToStringUni(s); } }
        }

        private class AudioCardInfo : IAudioCardInfo
        {
            private int _deviceId;
            private bool _defaultInputDevice;
            private string _name;

            public AudioCardInfo( DeviceInfo info)
            {
                _deviceId = info.deviceId;
                // Any non-zero byte means default.
                _defaultInputDevice = (info.defaultInputDevice != 0);
                // The name is copied into a managed string here, before the list is destroyed.
                _name = info.name.AsString;
            }

            public int DeviceId { get { return _deviceId; } }
            public bool IsDefaultInput { get { return _defaultInputDevice; } }
            public string Name { get { return _name; } }
        }

        private struct DeviceInfo
        {
            public int deviceId;
            public byte defaultInputDevice;
            public StringWrapper name;
        }
    }
}
