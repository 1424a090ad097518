/*
 * Wraps a native root container handle from MMClient.dll. One constructor builds it from an
 * endpoint string, another builds it for gRPC use without endpoints, and both throw
 * ApplicationException when the native call returns a null pointer. The handle lives in _root, is
 * exposed through Handle, and is passed to every connection call, so gRPC connections can be
 * added, removed or have one token replaced per domain only while the object is undisposed.
 * Dispose releases the handle and zeroes the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace garvito.ngp.Common
{
	public class CorbaRoot : IDisposable, ICorbaRoot
	{
		private const string MMClient_dll = "MMClient.dll";
		[DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr RootContainer_Create(string endpoints, 
            [MarshalAs(UnmanagedType.LPWStr)]string logfilePathUtf16, int logLevel);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr RootContainer_CreateForGrpc(
            [MarshalAs(UnmanagedType.LPWStr)] string logfilePathUtf16, int logLevel);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RootContainer_AddGrpcConnection(IntPtr root,
            string domain,
            string grpcUrl,
            [MarshalAs(UnmanagedType.LPArray)] string[] tokenKeys,
            [MarshalAs(UnmanagedType.LPArray)] string[] tokenValues,
            uint tokenslength,
            string authenticationRealm,
            string certificate,
            bool tunelledMMTransportOnly);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RootContainer_RemoveGrpcConnection(IntPtr root, string domain);
        
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RootContainer_UpdateGrpcCredentials(IntPtr root, string domain, string tokenKey, string tokenValue);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
		private static extern void RootContainer_Release(IntPtr list);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Monitor_Enable_HWDecoding(bool enable);

        /// <summary>
        /// Maps a log level name to the native numeric level. Matching is case-sensitive, so "WARN"
        /// gives 20, while "warn", null or any unknown name falls through to 0, the same value as
        /// "OFF".
        /// </summary>
        private static int convertLogLevel(string logLevel)
        {
            switch (logLevel)
            {
                case "ALL":     return 100;
                case "TRACE":   return 60;
                case "DEBUG":   return 50;
                case "INFO":    return 40;
                case "WARN":    return 20;
                case "ERROR":   return 10;
                case "OFF":     return 0;
            }

            return 0;
        }

        private IntPtr _root;

		public CorbaRoot(string endpoints, string logfilePath, string logLevel)
            : this(endpoints, logfilePath, convertLogLevel(logLevel))
        {
        }

        /// <summary>
        /// Passes a null log file path and level 0, the value convertLogLevel gives for "OFF".
        /// </summary>
        public CorbaRoot(string endpoints)
            : this(endpoints, null, 0)
        {
        }

        public CorbaRoot(string endpoints, string logfilePath, int logLevel)
        {
            _root = RootContainer_Create(endpoints, logfilePath, logLevel);
            if (_root == IntPtr.Zero)
                throw new ApplicationException("Can't acquire CORBA Root container");
        }

        public CorbaRoot(string logfilePath, string logLevel)
        {
            _root = RootContainer_CreateForGrpc(logfilePath, convertLogLevel(logLevel));
            if (_root == IntPtr.Zero)
                throw new ApplicationException("Can't acquire CORBA Root container");
        }

        public IntPtr Handle
        {
            get { return _root; }
        }
        
        public void AddGrpcConnection(string domain, string grpcUrl, Dictionary<string, string> grpcMetadata, string authenticationRealm, string certificate, bool tunelledMMTransportOnly)
        {
            // Keys and Values of one Dictionary enumerate in the same order, so the two arrays
            // stay paired index by index. For metadata {"a":"1","b":"2"} the native side gets keys
            // [a,b], values [1,2] and a length of 2.
            RootContainer_AddGrpcConnection(_root, domain, grpcUrl, grpcMetadata.Keys.ToArray(), grpcMetadata.Values.ToArray(), (uint)grpcMetadata.Values.ToArray().Count(), authenticationRealm, certificate, tunelledMMTransportOnly);
        }

        public void RemoveGrpcConnection(string domain)
        {
            RootContainer_RemoveGrpcConnection(_root, domain);
        }

        public void UpdateGrpcCredentials(string domain, string tokenKey, string tokenValue)
        {
            RootContainer_UpdateGrpcCredentials(_root, domain, tokenKey, tokenValue);
        }

        public void Dispose()
        {
            RootContainer_Release(_root);
            // After disposal, Handle returns IntPtr.Zero.
            _root = IntPtr.Zero;
        }

        /// <summary>
        /// Static, so it calls into the native library without needing a root container.
        /// </summary>
        public static void EnableHWDecoding(bool enable)
        {
            Monitor_Enable_HWDecoding(enable);
        }
    }
}
