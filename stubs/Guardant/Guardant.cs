/*
 * Stand-in for the managed API of the Guardant protection dongles (namespace Guardant), which 051's
 * dongle step (GetGuardantInfoOperation) calls; the vendor's API is Windows-only and served by no
 * registry. Only what the step calls: each call goes to the dongle vendor's native API library
 * (grdapi), which reaches the dongles through their driver. That library is not here: the first
 * call throws DllNotFoundException, as on a machine where the dongle software is not installed.
 */
using System;
using System.Runtime.InteropServices;

namespace Guardant
{
    /// <summary>Result codes of the API.</summary>
    public enum GrdE
    {
        OK = 0,
        AllDonglesFound = 1,
        MemoryAllocation = 2,
    }

    /// <summary>Where GrdStartup looks for dongles: on this machine or over the network.</summary>
    public enum GrdFMR
    {
        Local = 1,
        Remote = 2,
    }

    /// <summary>How a handle is shared between threads.</summary>
    public enum GrdCHM
    {
        SingleThread = 0,
        MultiThread = 1,
    }

    /// <summary>GrdFind's step: the first dongle or the next one.</summary>
    public enum GrdF
    {
        First = 0,
        Next = 1,
    }

    /// <summary>A handle of the API; Address 0 is no handle.</summary>
    public class Handle
    {
        public long Address;
    }

    /// <summary>What GrdFind reports of a dongle.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FindInfo
    {
        public int dwPublicCode;
        public uint dwID;
    }

    public static class GrdApi
    {
        private const string NATIVE_API = "grdapi";

        [DllImport(NATIVE_API, EntryPoint = "GrdStartup")]
        private static extern int grdStartup(int remoteMode);

        [DllImport(NATIVE_API, EntryPoint = "GrdCleanup")]
        private static extern int grdCleanup();

        [DllImport(NATIVE_API, EntryPoint = "GrdCreateHandle")]
        private static extern IntPtr grdCreateHandle(IntPtr handle, int mode, IntPtr reserved);

        [DllImport(NATIVE_API, EntryPoint = "GrdCloseHandle")]
        private static extern int grdCloseHandle(IntPtr handle);

        [DllImport(NATIVE_API, EntryPoint = "GrdFind")]
        private static extern int grdFind(IntPtr handle, int mode, out uint id, out FindInfo findInfo);

        public static GrdE GrdStartup(GrdFMR remoteMode)
        {
            return (GrdE)grdStartup((int)remoteMode);
        }

        public static GrdE GrdCleanup()
        {
            return (GrdE)grdCleanup();
        }

        public static Handle GrdCreateHandle(Handle handle, GrdCHM mode)
        {
            return new Handle { Address = grdCreateHandle(new IntPtr(handle.Address), (int)mode, IntPtr.Zero).ToInt64() };
        }

        public static GrdE GrdCloseHandle(Handle handle)
        {
            return (GrdE)grdCloseHandle(new IntPtr(handle.Address));
        }

        public static GrdE GrdFind(Handle handle, GrdF mode, out uint id, out FindInfo findInfo)
        {
            return (GrdE)grdFind(new IntPtr(handle.Address), (int)mode, out id, out findInfo);
        }

        /// <summary>The text of a result code.</summary>
        public static string PrintResult(int result)
        {
            return Enum.IsDefined(typeof(GrdE), result) ? ((GrdE)result).ToString() : "Error " + result;
        }
    }
}
