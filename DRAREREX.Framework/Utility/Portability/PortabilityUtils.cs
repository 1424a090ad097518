using System;
using System.Diagnostics;
using System.IO;

namespace DRAREREX.Framework.Utility.Portability
{
    /// <summary>What differs between Windows and Unix (Mono) for the programs.</summary>
    public static class PortabilityUtils
    {
        public static bool IsRunUnderUnix => garvito.ngp.Common.Utils.IsRunUnderUnix;

        /// <summary>The system's file manager.</summary>
        public static IFileManager FileManager { get; } = new SystemFileManager();
    }

    public interface IFileManager
    {
        /// <summary>Opens the folder that holds the file, in the file manager.</summary>
        void ShowInDirectory(string filePath);
    }

    internal class SystemFileManager : IFileManager
    {
        public void ShowInDirectory(string filePath)
        {
            if (PortabilityUtils.IsRunUnderUnix)
                Process.Start("xdg-open", "\"" + Path.GetDirectoryName(Path.GetFullPath(filePath)) + "\"");
            else
                Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
        }
    }
}
