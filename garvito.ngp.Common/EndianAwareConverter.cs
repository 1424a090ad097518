/*
 * Reads 4-byte integers at an offset in a caller-chosen byte order, reversing those four bytes
 * when that order differs from the machine's.
 */
using System;
using System.Linq;

namespace garvito.ngp.Common
{
    public class EndianAwareConverter
    {
        public static UInt32 ToUInt32(Byte[] data, int offset, bool isLittleEndian)
        {
            // Example: bytes 00 00 01 02 read as big-endian on a little-endian host become 02 01
            // 00 00, giving 258.
            if (BitConverter.IsLittleEndian != isLittleEndian)
                return BitConverter.ToUInt32(data.Skip(offset).Take(4).Reverse().ToArray(), 0);

            return BitConverter.ToUInt32(data, offset);
        }

        public static Int32 ToInt32(Byte[] data, int offset, bool isLittleEndian)
        {
            if (BitConverter.IsLittleEndian != isLittleEndian)
                return BitConverter.ToInt32(data.Skip(offset).Take(4).Reverse().ToArray(), 0);

            return BitConverter.ToInt32(data, offset);
        }
    }
}
