/*
 * Handles the configuration side of the install. One action finds an earlier configuration folder
 * and records its path and existence in session properties. Another checks whether the target
 * Config.local already holds data. Migration exports the old config_repo through LorvivioExport into a
 * temp script file, which Lorvivio then reads as input. A deferred cleanup deletes Config.local and
 * Config.shared under CONFIG_PATH, removes non-key files from Tickets and recreates both folders.
 * The licence check asks ls_tool to describe the current key and puts the bundled demo key in its
 * place when a DEMO attribute is present. External tools run through one helper that captures
 * their standard output and throws on timeout or on a non-zero exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using Microsoft.Win32;
using System.Security.Cryptography;
using DRAREREX.Framework.UI.OEM;
using System.Xml.Linq;
using System.Drawing.Imaging;
using System.Linq;

namespace ZenteTix
{
    public class ConfigCustomActions
    {
        [CustomAction]
        public static ActionResult GetOldConfigurationPath(Session session)
        {
            var oldConfExist = false;
            try
            {
                // OLD_CONFIG_PATH is set to ProgramFilesFolder first, so the property always has a
                // value, even when no old configuration is found or an exception is thrown below.
                session["OLD_CONFIG_PATH"] = session["ProgramFilesFolder"];

                // An empty REG_CONFIG_PATH_36 falls back to the default install folder built under
                // ProgramFilesFolder.
                string fullInstallDir = session["REG_CONFIG_PATH_36"];
                if (String.IsNullOrEmpty(fullInstallDir))
                    fullInstallDir = Path.Combine(session["ProgramFilesFolder"], "Belnorio", "Arkiv");

                string configPath = Path.Combine(fullInstallDir, "Config");
                DirectoryInfo directory = new DirectoryInfo(configPath);
                // An existing but empty Config folder counts as no old configuration.
                // Directory.Exists is checked first, so GetFiles never runs on a missing folder.
                if (Directory.Exists(configPath) && (directory.GetFiles().Length != 0 || directory.GetDirectories().Length != 0))
                {
                    oldConfExist = true;
                    session["OLD_CONFIG_PATH"] = fullInstallDir;
                }
            }
            catch (Exception e)
            {
                // Errors are only logged. The action still reports success and leaves
                // IS_OLD_CONFIGURATION_EXIST unset.
                CommonHelper.Log(session, e.Message);
            }

            // An empty string rather than "0" leaves the property undefined in installer terms, so
            // a condition on IS_OLD_CONFIGURATION_EXIST alone evaluates false.
            session["IS_OLD_CONFIGURATION_EXIST"] = oldConfExist ? "1" : "";
            return ActionResult.Success;
        }
        /// <summary>
        /// Sets IS_NEW_CONFIGURATION_EXIST to "1" when CONFIG_PATH\Config.local holds any file or
        /// subfolder and to "0" otherwise. It always returns Success.
        /// </summary>
        [CustomAction]
        public static ActionResult CheckNewConfigPathIsEmpty(Session session)
        {
            string configPath = session["CONFIG_PATH"];
            try
            {
                DirectoryInfo configCommonDirectory = new DirectoryInfo(Path.Combine(configPath, "Config.local"));
                // A missing Config.local makes GetFiles throw DirectoryNotFoundException, and a
                // null CONFIG_PATH makes Path.Combine throw. The catch turns both into "0".
                if (configCommonDirectory.GetFiles().Length != 0 || configCommonDirectory.GetDirectories().Length != 0)
                {
                    session["IS_NEW_CONFIGURATION_EXIST"] = "1";
                }
                else
                {
                    session["IS_NEW_CONFIGURATION_EXIST"] = "0";
                }
            }
            catch(Exception e)
            {
                session["IS_NEW_CONFIGURATION_EXIST"] = "0";
                CommonHelper.Log(session, e.Message);
            }
            return ActionResult.Success;
        }
        // Simple clean up configuration
        [CustomAction]
        public static ActionResult ClearConfig(Session session)
        {
            // This action runs deferred, so CONFIG_PATH is read from CustomActionData rather than
            // from session properties.
            string configpath = session.CustomActionData["CONFIG_PATH"];

            string isToDeleteOldConfig = "1";
            string isToCopyOldConfig = "0";

            // Nothing is copied, and each folder under configpath is deleted recursively.
            copyOrMoveConfigFolder(configpath, "", "Config.local", isToCopyOldConfig, isToDeleteOldConfig);
            copyOrMoveConfigFolder(configpath, "", "Config.shared", isToCopyOldConfig, isToDeleteOldConfig);
            // Tickets is cleared after the config folders. Files with a .key extension are kept,
            // so license.key survives the reset.
            ClearTicketsFolder(configpath);


            // The folders are recreated after the deletion step, so the action always ends with
            // both folders present. They are empty whenever the deletion succeeded.
            if (!Directory.Exists(Path.Combine(configpath, "Config.shared")))
            {
                Directory.CreateDirectory(Path.Combine(configpath, "Config.shared"));
            }

            if (!Directory.Exists(Path.Combine(configpath, "Config.local")))
            {
                Directory.CreateDirectory(Path.Combine(configpath, "Config.local"));
            }

            return ActionResult.Success;
        }


        // If an user just want to install Obvetix Next with an empty configuration (without migration) but has full DEMO license file that exists
        // the license file has to be replaced by new DEMO license file.
        [CustomAction]
        public static ActionResult CheckLicenseFile(Session session)
        {
            // The live key is read from Tickets under CommonApplicationData. The replacement key
            // comes from the install folder.
            string publicPathToFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Belnorio", "Arkiv", @"Tickets\license.key");
            // Plain concatenation requires INSTALLDIR to end with a backslash.
            string pathToNewFile = session["INSTALLDIR"] + @"zeroconf\demo-license.key";
            // This read sits outside the try, so a missing or unreadable key file throws out of
            // the action instead of returning Failure.
            var licenseText = File.ReadAllText(publicPathToFile);
            try
            {
                // The key text is written to ls_tool's standard input with --xml, and its output
                // is parsed. The expected shape is root/LicenseDocument/Attributes/item, each item
                // with a "first" child. A missing element raises a NullReferenceException, which
                // the catch below handles.
                var xmlData = XDocument.Parse(startExeAndGetOutput($@"{session["INSTALLDIR"]}bin\ls_tool.exe", "--xml", licenseText));
                var licenses = xmlData.Root.Element("LicenseDocument").Element("Attributes")
                    .Elements("item");
                foreach (var license in licenses)
                {
                    // Only an item whose first value is exactly "DEMO" triggers the swap. The
                    // first successful replacement returns at once.
                    if(license.Element("first").Value.ToString() == "DEMO")
                    {
                        if(replaceLicenseFile(publicPathToFile, pathToNewFile))
                        {
                            CommonHelper.Log(null, $"CheckLicenseFile: license file has been replaced to new version");
                            return ActionResult.Success;
                        };
                    }
                }
            }
            catch (Exception e)
            {
                CommonHelper.Log(null, $"CheckLicenseFile: unable to replace license file: {e.Message}");
            }

            // Reached when no DEMO item exists, when replacement fails or when any step throws. A
            // non-demo licence therefore also yields Failure.
            return ActionResult.Failure;
        }

        /// <summary>
        /// Returns the result of MigrateConfig unchanged.
        /// </summary>
        [CustomAction]
        public static ActionResult MigrateConfiguration(Session session)
        {
            ActionResult actionResult = MigrateConfig(session);
            IntPtr wIntPtr = getWindowHandle(session["ProductName"]);
            return actionResult;
        }

        /// <summary>
        /// Returns the main window handle of the first msiexec process whose title contains the
        /// hard-coded name or productName. Returns IntPtr.Zero when none matches.
        /// </summary>
        private static IntPtr getWindowHandle(string productName)
        {
            IntPtr wIntPtr = IntPtr.Zero;
            Process[] localByName = Process.GetProcessesByName("msiexec");
            foreach (Process p in localByName)
            {
                if (p.MainWindowTitle.Contains("ObvetixNext") || p.MainWindowTitle.Contains(productName))
                {
                    wIntPtr = p.MainWindowHandle;
                    break;
                }
            }
            return wIntPtr;
        }

        /// <summary>
        /// The two stages share one temp file. cmd redirects LorvivioExport's output into the log file,
        /// and Lorvivio then reads that file as standard input, so the export must finish before
        /// migration starts. A failure in either stage returns Failure at once.
        /// </summary>
        private static ActionResult MigrateConfig(Session session)
        {
            // Configuration migration logic
            string logFileName =
                Path.Combine(Path.GetTempPath(), $"{OemParameters.FilepathSafeProductName}ConfigurationScript.log");


            // Reads OLD_CONFIG_PATH\Config\config_repo, so GetOldConfigurationPath must have set
            // OLD_CONFIG_PATH beforehand.
            string configPath = Path.Combine(session["OLD_CONFIG_PATH"], "Config", "config_repo");
            DirectoryInfo configDirectory = new DirectoryInfo(configPath);
            if (Directory.Exists(configPath) && (configDirectory.GetFiles().Length != 0 || configDirectory.GetDirectories().Length != 0))
            {
                // Executing LorvivioExport and generating migrate script
                var scriptString = string.Empty;
                try
                {
                    // Example: with INSTALLDIR "C:\App\", host PC1 and NGP_PORT_BASE 5000 this
                    // builds "C:\App\bin\LorvivioExport.exe" --config-repo "..." --hostname PC1 --port
                    // 5000 --connect-timeout 60 > "<temp>\...ConfigurationScript.log".
                    var cmdArg = "\"" + session["INSTALLDIR"] + "bin\\LorvivioExport.exe\" --config-repo \"" + configPath +
                                 "\" --hostname " + System.Environment.MachineName + " --port " + session["NGP_PORT_BASE"] +
                                 " --connect-timeout 60" + " > \"" + logFileName + "\"";

                    CommonHelper.Log(null, $"MigrateConfiguration: executing command: {cmdArg}");

                    // The whole command gets one extra pair of quotes because cmd /c strips the
                    // outermost pair, which leaves the inner quoted paths intact. The script text
                    // goes to the file, not into scriptString.
                    scriptString = startExeAndGetOutput(Path.Combine(Environment.SystemDirectory, "cmd.exe"),
                        $"/c \"{cmdArg}\"", string.Empty);

                    CommonHelper.Log(null,
                        $"MigrateConfiguration: migrate script successfully generated and saved to file {logFileName}");
                }
                catch (Exception e)
                {
                    CommonHelper.Log(null, $"MigrateConfiguration: unable to generate migrate script:");
                    CommonHelper.Log(null, e.Message);

                    return ActionResult.Failure;
                }

                // Executing configuration migration script
                CommonHelper.Log(null, $"MigrateConfiguration: start migrate configuration");
                var outputString = string.Empty;
                try
                {
                    // Lorvivio.exe receives the generated script as standard input through "<". It uses
                    // the same outer quoting, so cmd keeps the inner quotes.
                    var cmdMigrationArg = $"/c \"\"{session["INSTALLDIR"]}bin\\Lorvivio.exe\" -log=DEBUG ignore_err_during_update_params < \"{logFileName}\"\"";

                    CommonHelper.Log(null, $"MigrateConfiguration: start command line with the parameters: {cmdMigrationArg}");
                    outputString = startExeAndGetOutput(Path.Combine(Environment.SystemDirectory, "cmd.exe"),
                        cmdMigrationArg, string.Empty);
                    CommonHelper.Log(null, $"{outputString}");
                    CommonHelper.Log(null, $"MigrateConfiguration: configuration successfully migrated");
                }
                catch (Exception e)
                {
                    CommonHelper.Log(null, $"MigrateConfiguration: unable to migrate configuration:");
                    CommonHelper.Log(null, e.Message);

                    return ActionResult.Failure;
                }

                return ActionResult.Success;

            }

            // Also reached when config_repo does not exist, not only when it is empty.
            CommonHelper.Log(null, $"MigrateConfiguration: Configuration directory is empty");
            return ActionResult.Failure;
        }

        /// <summary>
        /// Starts ExePath with no window and all three streams redirected, writes inputData to
        /// standard input, and returns everything the process wrote to standard output.
        /// </summary>
        private static string startExeAndGetOutput(string ExePath, string ExeParams, string inputData)
        {
            if (!File.Exists(ExePath)) throw new FileNotFoundException(String.Format("Executable file not found: '{0}'.", ExePath));
            ProcessStartInfo psi = new ProcessStartInfo(ExePath, ExeParams);
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            String output = null;
            using (Process p = Process.Start(psi))
            {
                if (!String.IsNullOrEmpty(inputData))
                    using (StreamWriter sw = p.StandardInput) sw.Write(inputData);
                // Standard output is read to the end before waiting, so the child cannot block on
                // a full output pipe while this side waits for it to exit.
                output = p.StandardOutput.ReadToEnd();
                // 180000 ms is three minutes. Exceeding it throws a TimeoutException.
                if (!p.WaitForExit(180000)) throw new TimeoutException("Executable seems to hang.");
                // A non-zero exit code throws with the standard error text as the message. Callers
                // catch and log it.
                if (p.ExitCode != 0) throw new ApplicationException(p.StandardError.ReadToEnd());
            }
            return output;
        }
        /// <summary>
        /// Deletes the old key, then copies the new one to the same path. It logs and returns false
        /// when the source is missing or either step throws.
        /// </summary>
        private static bool replaceLicenseFile(string pathToOldFile, string pathToNewFile)
        {
            if (!File.Exists(pathToNewFile))
            {
                CommonHelper.Log(null, $"License file doesn`t exist by this path: '{pathToNewFile}'.");
                return false;
            }
            if (File.Exists(pathToOldFile))
            {
                try
                {
                    File.Delete(pathToOldFile);
                }catch (Exception e)
                {
                    CommonHelper.Log(null, $"Unable to delete current license file: {e.Message}");
                    return false;
                }
            }

            try
            {
                File.Copy(pathToNewFile, pathToOldFile);
                return true;
            }
            catch (Exception e)
            {
                CommonHelper.Log(null, $"Unable to copy new license file: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// "Config" maps to Config.local and "SharedDatabase" to Config.shared under
        /// pathToNewConfiguration; any other name keeps its own name. Each flag counts only when it
        /// equals "1". When both are set, the copy runs before the delete, which makes the pair a
        /// move.
        /// </summary>
        private static void copyOrMoveConfigFolder(string pathToOldConfiguration, string pathToNewConfiguration, string configFolderName, string isToCopyOldConfig, string isToDeleteOldConfig)
        {
            try
            {
                // A missing source root makes the call a silent no-op.
                if (Directory.Exists(pathToOldConfiguration))
                {
                    string oldConfigPath = Path.Combine(pathToOldConfiguration, configFolderName);
                    string newConfigPath = "";
                    if (configFolderName == "Config")
                    {
                        newConfigPath = Path.Combine(pathToNewConfiguration, "Config.local");
                    }
                    else
                        if (configFolderName == "SharedDatabase")
                    {
                        newConfigPath = Path.Combine(pathToNewConfiguration, "Config.shared");
                    }
                    else
                    {
                        newConfigPath = Path.Combine(pathToNewConfiguration, configFolderName);
                    }
                    if (isToCopyOldConfig == "1")
                    {
                        // The third argument is true only when the target folder does not exist
                        // yet.
                        CustomActions.CopyDirectory(oldConfigPath, newConfigPath, !Directory.Exists(newConfigPath)); // Copy old config
                        CommonHelper.Log(null, "copyOrMoveConfigFolder. Directory " + oldConfigPath + " copied to " + newConfigPath + " succsessfully");
                    }
                    if (isToDeleteOldConfig == "1")
                    {
                        Directory.Delete(oldConfigPath, true);
                        CommonHelper.Log(null, "copyOrMoveConfigFolder. Directory " + oldConfigPath + " removed succsessfully");
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure, including one partway through a copy, is logged and swallowed.
                // Callers are never told about it.
                CommonHelper.Log(null, "copyOrMoveConfigFolder exception. " + exc.Message);
            }
        }

        /// <summary>
        /// Deletes every file directly inside pathToOldConfiguration\Tickets except files with a
        /// ".key" extension. Subfolders are left alone.
        /// </summary>
        public static void ClearTicketsFolder(string pathToOldConfiguration)
        {
            try
            {
                if (!Directory.Exists(pathToOldConfiguration))
                {
                    CommonHelper.Log(null, "ClearTicketsFolder. Folder {0} not found ", pathToOldConfiguration);
                    return;
                }
                var ticketsDirectory = new DirectoryInfo(Path.Combine(pathToOldConfiguration, "Tickets"));
                // The extension comparison is case-sensitive, so only an exact lowercase ".key" is
                // kept.
                var files = ticketsDirectory.GetFiles().Where(p => p != null && p.Extension != ".key").ToArray();
                foreach (var file in files)
                {
                    try
                    {
                        // Attributes are reset first so that read-only files can be deleted.
                        file.Attributes = System.IO.FileAttributes.Normal;
                        CommonHelper.Log(null,"ClearTicketsFolder. Removing " + file.FullName);
                        File.Delete(file.FullName);
                    }
                    catch (Exception exc)
                    {
                        // A failure on one file is logged, and the loop moves on to the next file.
                        CommonHelper.Log(null, "ClearTicketsFolder failed to remove file {0}. Error: {1}", file.FullName, exc.Message);
                    }
                }

                CommonHelper.Log(null, "ClearTicketsFolder. Directory cleared succsessfully");
            }
            catch (Exception e)
            {
                // A missing Tickets folder makes GetFiles throw, and that exception ends up here.
                CommonHelper.Log(null, "ClearTicketsFolder exception. " + e.Message);
            }
        }
    }
}
