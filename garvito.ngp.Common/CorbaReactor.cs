/*
 * Reference-counts one native reactor that all instances in the process share. The first instance
 * created obtains the reactor from MMClient.dll, and the Dispose that takes the count from one to
 * zero stops and releases it. Both steps run under one static lock, so the count and the handle
 * change together across threads. Dispose has no per-instance guard, so each instance must be
 * disposed exactly once to keep the count matched.
 */
using System;

namespace garvito.ngp.Common
{
    public class CorbaReactor : IDisposable
    {
        [System.Runtime.InteropServices.DllImport("MMClient.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint = "CorbaReactor_GetInstance")]
        private static extern IntPtr CorbaReactor_GetInstance();

        [System.Runtime.InteropServices.DllImport("MMClient.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint = "CorbaReactor_StopAndRelease")]
        private static extern void CorbaReactor_StopAndRelease(IntPtr reactor);

        static object _lock = new object();
        /// <summary>
        /// Holds the native handle while at least one instance is alive, and IntPtr.Zero after the
        /// last release.
        /// </summary>
        static IntPtr _reactor;
        static int _counter;
        const string MMClient_dll = "MMClient.dll";

        public CorbaReactor()
        {
            lock (_lock)
            {
                if (_counter == 0)
                {
                    _reactor = CorbaReactor_GetInstance();
                }
                ++_counter;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            lock (_lock)
            {
                if (_counter == 1)
                {
                    CorbaReactor_StopAndRelease(_reactor);
                    _reactor = IntPtr.Zero;
                }
                --_counter;
            }
        }

        #endregion
    }
}
