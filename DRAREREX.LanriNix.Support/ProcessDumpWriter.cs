/*
 * Writes a full memory dump of a running process to a file with Windows' MiniDumpWriteDump
 * (dbghelp.dll). False when the dump could not be written; the partial file is removed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace DRAREREX.LanriNix.Support
{
    internal static class ProcessDumpWriter
    {
        private const int MINIDUMP_WITH_FULL_MEMORY = 0x00000002;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, SafeFileHandle hFile, int dumpType,
                                                     IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        public static bool Write(Process process, string fileName)
        {
            bool written;
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                written = MiniDumpWriteDump(process.Handle, process.Id, stream.SafeFileHandle, MINIDUMP_WITH_FULL_MEMORY,
                                            IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            if (!written)
            {
                File.Delete(fileName);
            }
            return written;
        }
    }
}
