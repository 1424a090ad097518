/*
 * Wraps native version.dll and Kernel32 calls. GetVersionInfoParam and GetVersion read a string
 * field from a file's version resource in steps: get the resource size, load the resource into a
 * buffer, read the first language and code-page pair from the translation table, then query the
 * string stored under that pair. Both return "Unknown" if any step fails or throws. Both turn the
 * raw value into dotted form by dropping spaces and changing commas to dots. SystemTime and
 * FileTime are classes with sequential layout, so the LibWrap functions can fill them in place.
 */
using System;
using System.Runtime.InteropServices;

namespace DRAREREX.LanriNix.Support
{
    public class Win32Imports
    {
        #region Structs

        /// <summary>
        /// Mirrors the eight 16-bit fields of the Win32 SYSTEMTIME structure in their native order.
        /// The layout is sequential, so the field order must stay as it is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SystemTime
        {
            public ushort wYear;

            public ushort wMonth;

            public ushort wDayOfWeek;

            public ushort wDay;

            public ushort wHour;

            public ushort wMinute;

            public ushort wSecond;

            public ushort wMilliseconds;

            /// <summary>
            /// The DateTime constructor throws if a field is out of range, for example a zero month
            /// in an instance that was never filled.
            /// </summary>
            public DateTime ToDateTime()
            {
                return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds);
            }
        }

        /// <summary>
        /// Holds a FILETIME as one 64-bit count instead of two 32-bit halves, which gives the same
        /// 8-byte size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class FileTime
        {
            public long lFileTime;
            }
        #endregion

        #region External

        [DllImport("version.dll")]
        public static extern bool GetFileVersionInfo(string sFileName, int handle, int size, byte[] infoBuffer);

        [DllImport("version.dll")]
        public static extern int GetFileVersionInfoSize(string sFileName, out int handle);

        [DllImport("version.dll")]
        public static extern bool VerQueryValue(byte[] pBlock, string pSubBlock, out IntPtr pValue, out uint len);
                
        /// <summary>
        /// This overload reads the translation table, whose value is taken as 16-bit numbers
        /// through the pointer rather than as text.
        /// </summary>
        [DllImport("version.dll")]
        public static unsafe extern bool VerQueryValue(byte[] pBlock, string pSubBlock, out short* pValue, out uint len);

        #endregion

        public class LibWrap
        {
            [DllImport("Kernel32.dll")]
            public static extern void GetSystemTime([In, Out] SystemTime st);

            [DllImport("Kernel32.dll")]
            public static extern Boolean FileTimeToLocalFileTime([In] FileTime lpFileTime, [In, Out] FileTime lpLocalFileTime);

            [DllImport("Kernel32.dll")]
            public static extern Boolean FileTimeToSystemTime([In] FileTime lpFileTime, [In, Out] SystemTime lpSystemTime);

            [DllImport("Kernel32.dll")]
            public static extern IntPtr GetModuleHandle(String filename);

            [DllImport("Kernel32.dll")]
            public static extern bool FreeLibrary(IntPtr hLibModule);
        }

        public static string GetVersionInfoParam(string filename, string param_name)
        {
            const string ret = "Unknown";
            try {
                int InfoSize = 0;

                // Returns the resource size in bytes, or zero when the file has no version
                // resource or cannot be read.
                int resultNum = GetFileVersionInfoSize(filename, out InfoSize);
                if (resultNum == 0) return ret;
                byte[] vInfo = new byte[resultNum];

                if (GetFileVersionInfo(filename, InfoSize, resultNum, vInfo) == false) return ret;

                unsafe
                {
                    short* pBlock = null;

                    uint uLen;
                    if (!VerQueryValue(vInfo, @"\VarFileInfo\Translation", out pBlock, out uLen)) return ret;

                    // The first translation entry holds the language in pBlock[0] and the code
                    // page in pBlock[1]. Each is written as four hex digits, so 0x0409 and 0x04B0
                    // give \StringFileInfo\040904B0\ followed by the field name.
                    string block_info = @"\StringFileInfo\" + pBlock[0].ToString("X4") + pBlock[1].ToString("X4") + "\\" + param_name;

                    if (!VerQueryValue(vInfo, block_info, out IntPtr pValue, out uLen)) {
                        return ret;
                    }
                    var v = Marshal.PtrToStringAnsi(pValue);
                    v = v.Replace(" ", "");
                    v = v.Replace(",", ".");
                    return v;
                }
            }
            catch {}
            return ret;
        }

        /// <summary>
        /// Uses the same steps as GetVersionInfoParam, with the field fixed to ProductVersion.
        /// </summary>
        public static unsafe string GetVersion(string filename)
        {
            const string ret = "Unknown";
            try {
                int InfoSize = 0;

                int resultNum = GetFileVersionInfoSize(filename, out InfoSize);
                if (resultNum == 0) return ret;
                byte[] vInfo = new byte[resultNum];

                if (GetFileVersionInfo(filename, InfoSize, resultNum, vInfo) == false) return ret;

                short* pBlock = null;
                uint uLen;
                if (!VerQueryValue(vInfo, @"\VarFileInfo\Translation", out pBlock, out uLen)) return ret;
                string param_name = "ProductVersion";
                string block_info = @"\StringFileInfo\" + pBlock[0].ToString("X4") + pBlock[1].ToString("X4") + "\\" + param_name;

                if (!VerQueryValue(vInfo, block_info, out IntPtr pValue, out uLen)) {
                    return ret;
                }
                var v = Marshal.PtrToStringAnsi(pValue);
                v = v.Replace(" ", "");
                v = v.Replace(",", ".");
                return v;
            }
            catch { }
            return ret;
        }

    }
    }
