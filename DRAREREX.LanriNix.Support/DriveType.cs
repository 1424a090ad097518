/*
 * Lists drive types with the same numbers the Windows GetDriveType function returns, from 0 for
 * unknown to 6 for a RAM disk. Inside this namespace the name DriveType means this enum, not
 * System.IO.DriveType.
 */
namespace DRAREREX.LanriNix.Support
{
    using System;
    using System.IO;

    /// <summary> Type of drive </summary>
    public enum DriveType
    {
        Unknown = 0x00000000, // The drive type cannot be determined.
        NotRootDir = 0x00000001, // The root path is invalid; for example, there is no volume mounted at the specified path.
        Removable = 0x00000002, // The drive has removable media; for example, a floppy drive, thumb drive, or flash card reader.
        Fixed = 0x00000003, // The drive has fixed media; for example, a hard disk drive or flash drive.
        Remote = 0x00000004, // The drive is a remote (network) drive.
        CDROM = 0x00000005, // The drive is a CD-ROM drive.
        RamDisk = 0x00000006 // The drive is a RAM disk.
    }
}
