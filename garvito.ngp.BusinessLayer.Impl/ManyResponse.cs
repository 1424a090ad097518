/*
 * Marshals batched access checks to a native client library. ManyRequest builds a native request
 * from facility and operation id pairs, and ManyResponse.Get turns a native response pointer into
 * managed tuples of facility, operation Guid and access code. Each class owns one native handle
 * and frees it in Dispose. Get disposes its response before returning, after every string has been
 * copied into managed memory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class ManyRequest : IDisposable
    {
        private const string MMClient_dll = "MMClient.dll";

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr SecurityClient_ManyRequest_Create();

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SecurityClient_ManyRequest_Add(IntPtr ptr, string facility, string operationId);

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SecurityClient_ManyRequest_Delete(IntPtr ptr);

        private IntPtr _ptr;

        public ManyRequest(KeyValuePair<string, Guid>[] items)
        {
            _ptr = SecurityClient_ManyRequest_Create();

            if (_ptr == IntPtr.Zero)
                throw new ApplicationException("Can't create request variable");

            // Each Guid is passed in its default hyphenated text form, which ManyResponse parses
            // back with new Guid.
            foreach (var kvp in items)
                SecurityClient_ManyRequest_Add(_ptr, kvp.Key, kvp.Value.ToString());
        }

        public void Dispose()
        {
            SecurityClient_ManyRequest_Delete(_ptr);
        }

        public IntPtr Ptr
        {
            get { return _ptr; }
        }
    }

    public class ManyResponse : IDisposable
    {
        private const string MMClient_dll = "MMClient.dll";

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 SecurityClient_ManyResponse_GetCount(IntPtr ptr);

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern CheckResult SecurityClient_ManyResponse_GetItemAt(IntPtr ptr, Int32 index);

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SecurityClient_ManyResponse_Delete(IntPtr ptr);

        private IntPtr _ptr;

        /// <summary>
        /// Wraps a native char pointer returned inside CheckResult. AsString copies it as ANSI text
        /// and returns null for a zero pointer.
        /// </summary>
        public struct StringWrapper
        {
            IntPtr s;
            public String AsString
            {
                get
                {
                    return Marshal.PtrToStringAnsi(s);
                }
            }
        }

        /// <summary>
        /// Returned by value from the native call, so field order and sizes must match the native
        /// struct: two pointers, then a 32-bit code.
        /// </summary>
        struct CheckResult
        {
            public StringWrapper facility;
            public StringWrapper operationId;
            public Int32 AccessCode;
        }

        /// <summary>
        /// Takes ownership of ptr: the native response is deleted when the using block ends, so
        /// callers must not use ptr afterwards. A zero pointer throws before anything is deleted.
        /// </summary>
        public static Tuple<string, Guid, AuthAccessCode>[] Get(IntPtr ptr)
        {
            var result = new List<Tuple<string, Guid, AuthAccessCode>>();

            using (var response = new ManyResponse(ptr))
            {
                for (Int32 i = 0; i < response.Count; i++)
                {
                    var entry = response.GetElement(i);
                    result.Add(Tuple.Create(
                        entry.facility.AsString,
                        new Guid(entry.operationId.AsString),
                        (AuthAccessCode)entry.AccessCode));
                }
            }

            return result.ToArray();
        }

        private ManyResponse(IntPtr ptr)
        {
            _ptr = ptr;

            if (_ptr == IntPtr.Zero)
                throw new ApplicationException("Can't create request variable");
        }

        private Int32 Count
        {
            get
            {
               return SecurityClient_ManyResponse_GetCount(_ptr);
            }
        }

        private CheckResult GetElement(Int32 index)
        {
            return SecurityClient_ManyResponse_GetItemAt(_ptr, index);
        }

        public void Dispose()
        {
            SecurityClient_ManyResponse_Delete(_ptr);
        }
    }
}
