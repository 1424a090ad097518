/*
 * Resolves each folder the support tool reads from or writes to. The report layout hangs off one
 * temp folder under the user's local application data. ReportFolder sits inside it and each report
 * subfolder sits inside ReportFolder, so changing TempFolder moves them all. Product locations
 * come from the registry through RegistryHelper. The install, server config, supervisor config and
 * server log paths are cached in static fields on first read. System component folders and the
 * LogRotate archive are checked on disk each time they are read.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support.Const
{
    // ReSharper disable InconsistentNaming

    internal static class Locations
    {
        private const string TEMP_FOLDER_NAME = @"SupportTemp";
        private const string TAO_NT_SERVICE = "TAO_NT_Service.exe";
        private const string ACE_DLL = "ACE.dll";

        /// <summary>
        /// Lazy caches for registry-derived paths. Null means the path is not read yet. A null from
        /// RegistryHelper is not kept, so the registry is asked again on the next read.
        /// </summary>
        private static string _serverConfigPath;
        private static string _supervisorConfigPath;
        private static string _installPathOfProduct;
        private static string _serverLogsPath;

        public static string TempFolder
        {
            get
            {
                // Recomputed on every read, for example
                // C:\Users\UserName\AppData\Local\SupportTemp.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TEMP_FOLDER_NAME);
            }
        }
        
        public static string ResultFolder
        {
            get
            {
                // SpecialFolder.Personal is the user's Documents folder.
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }
        
        public static string ReportFolder
        {
            get
            {
                return Path.Combine(TempFolder, "Report");
            }
        }
        
        public static string UtilityFolder
        {
            get
            {
                return Path.Combine(TempFolder, "Utility");
            }
        }
        
        public static string ConfigFolder
        {
            get
            {
                // Path.Combine keeps the trailing backslash. So this and the other report
                // subfolder paths end with a separator, while ReportFolder and TempFolder do not.
                return Path.Combine(ReportFolder, @"Config.local\");
            }
        }

        public static string SupervisorConfigFolder
        {
            get
            {
                // Has the same RaFT folder name that SupervisorConfigPath ends with.
                return Path.Combine(ReportFolder, @"RaFT\");
            }
        }

        public static string DictionaryLocalFolder
        {
            get
            {
                return Path.Combine(ReportFolder, @"Dictionary.local\");
            }
        }
        
        public static string DictionarySharedFolder
        {
            get
            {
                return Path.Combine(ReportFolder, @"Dictionary.shared\");
            }
        }
        
        public static string SupportLogsFolder
        {
            get
            {
                return Path.Combine(ReportFolder, @"Logs\");
            }
        }
        
        public static string SupportSharedDatabaseFolder
        {
            get
            {
                return Path.Combine(ReportFolder, @"Config.shared\");
            }
        }

        public static string SupportTicketsFolder
        {
            get
            {
                return Path.Combine(ReportFolder, @"Tickets\");
            }
        }

        public static string SupportDumpsFolder
        {
            get
            {
                return Path.Combine(ReportFolder, @"Dumps\");
            }
        }

        public static string SupportFileVersionsCheckingFolder
        {
            get
            {
                return Path.Combine(ReportFolder, @"FileVersionsChecking\");
            }
        }

        public static string ObvetixLocalApplicationData
        {
            get
            {
                // Per-user Belnorio folder that ClientStatisticsFolder is built on.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Belnorio");
            }
        }

        /// <summary>
        /// - C:\Users\UserName\AppData\Local\Belnorio\Arkiv\Logs\statistics - C:\Documents and Settings\UserName\Local Settings\Application Data\Belnorio\Arkiv\Logs\statistics
        /// </summary>
        public static string ClientStatisticsFolder
        {
            get
            {
                return Path.Combine(Path.Combine(Path.Combine(ObvetixLocalApplicationData, "Arkiv"), "Logs"), "statistics");
            }
        }

        public static string CommonFilesDir
        {
            get
            {
                // Adds a backslash only when the registry path ends with neither kind of slash, so
                // callers always get a path ending in a separator.
                var path = RegistryHelper.GetPathOfCommonFiles();

                if (!path.EndsWith("\\") && !path.EndsWith("/"))
                    path += "\\";

                return path;
            }
        }

        /// <summary>
        /// Path of LogRotate archive folder.
        /// This method reads config.xml file and gets path of archive folder from 
        /// the first "location" element that points to an existing folder.
        /// if config.xml does not exist or archive folder path is not found - default value will be returned:
        /// %ProgramData%\Belnorio\Arkiv\Logs\Archive
        /// </summary>
        public static string LogRotateArchivePath
        {
            get
            {
                // Reads config.xml from the product's bin folder. A malformed file makes
                // XmlDocument.Load throw, and that exception comes out of this getter.
                var path = getLogRotatePathFromConfig(Path.Combine(BinInInstallPath, "config.xml"));

                // An empty config result and a folder that no longer exists both fall back to the
                // default folder under the common application data.
                if (String.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    path = Path.Combine(new[]
                    {
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "Belnorio", "Arkiv", "Logs", "Archive"
                    });

                    Log.Info("The LogRotate\u200BPath in config file was not found or does not exist. Default path will be used - '{0}'", path);
                }

                return path;
            }
        }

        public static string SystemDirectoryOnWin64
        {
            get
            {
                // Built from the SystemRoot variable, for example C:\Windows\SysWOW64, and never
                // checked for existence. On 32-bit Windows the folder does not normally exist, so
                // checks for files there fail.
                return Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "SysWOW64");
            }
        }

        public static string TaoPath
        {
            // TAO_NT_Service.exe is a middleware that has been built for x86. Therefore, it is always in SysWOW64 on x64 OS
            get
            {
                // Checks the system directory first and SysWOW64 second. If neither holds the
                // file, the system directory is returned anyway, so this property never returns an
                // empty path.
                if (File.Exists(Path.Combine(Environment.SystemDirectory, TAO_NT_SERVICE)))
                    return Environment.SystemDirectory;

                if (File.Exists(Path.Combine(SystemDirectoryOnWin64, TAO_NT_SERVICE)))
                    return SystemDirectoryOnWin64;

                // For error handling
                return Environment.SystemDirectory;
            }
        }

        public static string AcePath
        {
            // ACE.dll is a middleware that has been built for x86. Therefore, it is always in SysWOW64 on x64 OS
            get
            {
                // Checks for ACE.dll in the same order as TaoPath, with the same fallback to the
                // system directory.
                if (File.Exists(Path.Combine(Environment.SystemDirectory, ACE_DLL)))
                    return Environment.SystemDirectory;

                if (File.Exists(Path.Combine(SystemDirectoryOnWin64, ACE_DLL)))
                    return SystemDirectoryOnWin64;

                // For error handling
                return Environment.SystemDirectory;
            }
        }

        public static string InstallPath
        {
            get
            {
                // Reads the registry once and then serves the cached value; a later change to the
                // registry is not seen while the process runs.
                return _installPathOfProduct ?? (_installPathOfProduct = RegistryHelper.GetInstallPathOfProduct());
            }
        }

        /// <summary>
        /// e.g. C:\Documents and Settings\All Users\Application Data\Belnorio\LanriNix
        /// </summary>
        public static string ServerConfigPath
        {
            get
            {
                return _serverConfigPath ?? (_serverConfigPath = RegistryHelper.GetServerConfigPath());
            }
        }

        /// <summary>
        /// e.g. C:\Documents and Settings\All Users\Application Data\Belnorio\LanriNix\RaFT
        /// </summary>
        public static string SupervisorConfigPath
        {
            get
            {
                // Reading this also fills the ServerConfigPath cache; the combined path is then
                // cached on its own.
                return _supervisorConfigPath ?? (_supervisorConfigPath = ServerConfigPath + @"\RaFT");
            }
        }

        /// <summary>
        /// e.g. C:\Documents and Settings\All Users\Application Data\Belnorio\LanriNix\Arkiv\Logs
        /// </summary>
        public static string ServerLogsPath
        {
            get
            {
                return _serverLogsPath ?? (_serverLogsPath = RegistryHelper.GetNgpLogsPath());
            }
        }

        /// <summary>
        /// e.g. C:\WINDOWS\system32\config\systemprofile\AppData\Local\Belnorio\Arkiv\Logs
        /// </summary>
        public static string SupervisorLogsPath
        {
            get
            {
                // Built from the System folder, not the current user's profile, so it points at
                // the local data folder of the LocalSystem account.
                return Path.Combine(new[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.System),
                    "config", "systemprofile", "AppData", "Local", "Belnorio", "Arkiv", "Logs"
                });
            }
        }

        /// <summary>
        /// returns: C:\Program Files\LanriNix\bin\
        /// </summary>
        public static string BinInInstallPath
        {
            get
            {
                var installPath = InstallPath;
                // Returns an empty string, never null, when no install path is known. Callers
                // combining further paths then get no null.
                return !string.IsNullOrEmpty(installPath)
                    ? Path.Combine(installPath, "bin\\")
                    : string.Empty;
            }
        }

        /// <summary>
        /// returns path of this app folder
        /// returns: c:\Documents and Settings\UserName\Desktop\Support\ or c:\Documents and Settings\UserName\Desktop\
        /// </summary>
        public static string AppPath
        {
            get
            {
                var path = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

                // Path.GetDirectoryName returns no trailing separator except at a drive root such
                // as C:\, so one is added here when needed.
                if (path[path.Length - 1] != '\\' && path[path.Length - 1] != '/')
                    path += "\\";

                return path;
            }
        }

        /// <summary>
        /// returns: C:\  disk of system
        /// </summary>
        public static string SystemDrive
        {
            get
            {
                // For example, GetPathRoot of C:\Windows\system32 gives C:\.
                return Path.GetPathRoot(Environment.SystemDirectory);
            }
        }

        public static string InstallationLogFolderPath
        {
            get
            {
                // The current user's temp folder, which Path.GetTempPath returns with a trailing
                // backslash.
                return Path.GetTempPath();
            }
        }

        public static string IPDriverPackPath
        {
            get
            {
                var driverPackPath = RegistryHelper.GetInstallPathOfDriverPack();
                if (!string.IsNullOrEmpty(driverPackPath))
                {
                    try
                    {
                        var parent = new DirectoryInfo(driverPackPath);
                        // Returns the parent of the driver pack path stored in the registry; for
                        // example, C:\A\B gives C:\A. Any failure gives an empty string. This
                        // covers an invalid path and also a drive root, whose Parent is null.
                        return parent.Parent.FullName;
                    }
                    catch
                    {
                    }
                }
                return string.Empty;
            }
        }

        private static string getLogRotatePathFromConfig(string configPath)
        {
            if(!File.Exists(configPath))
                return string.Empty;

            var xmlDoc = new XmlDocument();
            // With no resolver, loading never fetches external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(configPath);

            // Looks at every element named location anywhere in the document, in document order.
            // It returns the first whose text is an existing folder.
            foreach (XmlNode node in xmlDoc.GetElementsByTagName("location"))
            {
                if(Directory.Exists(node.InnerText))
                    return node.InnerText;
            }

            return string.Empty;
        }
    }
}
