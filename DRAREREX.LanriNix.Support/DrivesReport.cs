/*
 * The drives of this computer as text for the report: each drive's name, type and, when it is
 * ready, its file system, size and free space.
 */
using System;
using System.IO;
using System.Text;

namespace DRAREREX.LanriNix.Support
{
    internal static class DrivesReport
    {
        public static string GetReport()
        {
            var report = new StringBuilder();
            foreach (var drive in DriveInfo.GetDrives())
            {
                report.AppendFormat("Drive {0}: {1}", drive.Name, (DriveType)(int)drive.DriveType);
                if (drive.IsReady)
                {
                    report.AppendFormat(", {0}, size {1} MB, free {2} MB ({3}%)",
                                        drive.DriveFormat,
                                        drive.TotalSize / 1024 / 1024,
                                        drive.TotalFreeSpace / 1024 / 1024,
                                        drive.TotalSize == 0 ? 0 : drive.TotalFreeSpace * 100 / drive.TotalSize);
                }
                report.AppendLine();
            }
            return report.ToString();
        }
    }
}
