/*
 * Installer custom actions that validate values entered in the setup dialogs, move settings
 * between session properties and the registry, and make machine changes. Immediate actions read
 * and write session properties directly. Deferred actions read only CustomActionData and run the
 * external tool named by NGP_FILE_NAME through runCommand, retrying on failure. Server and client
 * logging levels make a round trip: a Save action writes the current level under the install-info
 * registry key, and the matching Get action later reads it back into a session property and
 * deletes it. Other actions detect a running installer, set the browser emulation mode, stop a
 * tray process and delete folders and registry keys.
 */
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ZenteTix
{
    /// <summary>
    /// Holds only static custom-action entry points and helpers, so it keeps no state between
    /// calls. All data passes through session properties, CustomActionData or the registry.
    /// </summary>
    public class CustomActions
    {
        /// <summary>
        /// Prefix for the 32-bit view of the software hive. getSoftwareSubKey picks it only for a
        /// 32-bit process on a 64-bit system.
        /// </summary>
        private const string SOFTWARE_SUB_KEY_WIN64 = @"SOFTWARE\WOW6432Node\";
        private const string SOFTWARE_SUB_KEY = @"SOFTWARE\";

        [CustomAction]
        public static ActionResult ValidatePortRange(Session session)
        {
            // Starts as invalid so that every early return leaves PORT_RANGE_VALID at "0". Only
            // the success path at the end sets it to "1".
            session["PORT_RANGE_VALID"] = "0";
            try
            {
                string ngp_port_base = session["PORT_RANGE_START"];
                string ngp_port_span = session["PORT_RANGE_COUNT"];
                uint port_base, port_span;
                // A missing, non-numeric or negative value fails TryParse. A start of 0 is
                // rejected here as well. All three cases show the parsing error rather than the
                // range error.
                if (!(uint.TryParse(ngp_port_base, out port_base) && uint.TryParse(ngp_port_span, out port_span) && port_base > 0))
                {
                    MessageBox.Show(session["WrongPortRange_ErrorIntParsing"], session["ProductName"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ActionResult.Failure;
                }
                // Needs at least 20 ports and an end of 65535 or less. For example, start 20000
                // with count 100 passes. Count 19 fails, and start 65500 with count 100 fails
                // because 65600 is above 65535.
                if (port_span < 20 || port_base + port_span > 65535)
                {
                    MessageBox.Show(session["WrongPortRange_PortCount"], session["ProductName"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ActionResult.Failure;
                }
                // Values are written back through uint.ToString, so input such as "020000" is
                // normalised to "20000" in the NGP_ properties.
                session["NGP_PORT_BASE"] = port_base.ToString();
                session["NGP_PORT_SPAN"] = port_span.ToString();
                session["PORT_RANGE_VALID"] = "1";
            }
            catch (Exception ex)
            {
                CommonHelper.Log(session, "Exception: " + ex.Message);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ValidateRaftParameters(Session session)
        {
            session["RAFT_PARAMETERS_VALID"] = "0";
            try
            {
                uint port;
                // Accepts ports 1 to 65535 only. A non-numeric value or 0 shows the port error.
                var port_retval = uint.TryParse(session["RAFT_CONFIG_POSTGRES_PORT"], out port);
                if (!(port_retval) || (port > 65535) || (port == 0))
                {
                    MessageBox.Show(session["WrongRaftParameters_ErrorPortParsing"], session["ProductName"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ActionResult.Failure;
                }
                
                IPAddress hostname;
                // The host must be a literal IP address such as 127.0.0.1. A name such as
                // localhost fails TryParse and is rejected.
                var hostname_retval = IPAddress.TryParse(session["RAFT_CONFIG_POSTGRES_HOSTANAME"], out hostname);
                if (!(hostname_retval))
                {
                    MessageBox.Show(session["WrongRaftParameters_ErrorHostnameParsing"], session["ProductName"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ActionResult.Failure;
                }

                Uri path;
                // Requires an absolute URI. A rooted Windows path such as C:\backup parses as a
                // file URI and passes, while a relative path such as backup fails.
                var path_retval = Uri.TryCreate(session["RAFT_CONFIG_BACKUP_COMMON_PATH"], UriKind.Absolute, out path);
                if (!(path_retval))
                {
                    MessageBox.Show(session["WrongRaftParameters_ErrorPathParsing"], session["ProductName"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ActionResult.Failure;
                }

                session["RAFT_PARAMETERS_VALID"] = "1";
            }
            catch (Exception ex)
            {
                CommonHelper.Log(session, "Exception: " + ex.Message);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult SetDomainFname(Session session)
        {
            // "__KEEP__" is a sentinel meaning leave the current friendly name untouched. The
            // action then succeeds without running the tool. The value comes from
            // CustomActionData, so this action only works when run deferred.
            if (session.CustomActionData["NGP_DOMAIN_FRIENDLY_NAME"] == "__KEEP__")
                return ActionResult.Success;
            int number_of_tries = 5;
            // Up to five attempts, with a 3-second pause after each failed one, including the
            // last. A full failure therefore waits about 15 seconds before returning Failure.
            for (int id_try = 0; id_try < number_of_tries; ++id_try)
            {
                CommonHelper.Log(null, "Trying out changeFriendlyName " + id_try + " time.");
                if (!changeFriendlyName(session))
                {
                    Thread.Sleep(3000);
                }
                else
                {
                    return ActionResult.Success;
                }
            }
            CommonHelper.Log(null, "Failure changeFriendlyName!");
            return ActionResult.Failure;
        }
        /// <summary>
        /// Runs the tool once with arguments of the form: hostagent domain fname "&lt;name&gt;". It
        /// returns true only when the exit code is 0. Any exception is logged and counted as a
        /// failure, so the retry loop in SetDomainFname keeps going.
        /// </summary>
        private static bool changeFriendlyName(Session session)
        {
            bool success = false;
            try
            {
                // Quotes inside the name are backslash-escaped so the whole name stays one quoted
                // argument. For example, a"b becomes "a\"b".
                string ngpArgs = "hostagent domain fname \"" + escapeQuotes(session.CustomActionData["NGP_DOMAIN_FRIENDLY_NAME"]) + "\"";
                // The tool receives the interface whitelist and port base as environment
                // variables, not as arguments.
                var envVars = new Dictionary<string, string> {
                    {"NGP_IFACE_WHITELIST", session.CustomActionData["NGP_IFACE_WHITELIST"]},
                    {"NGP_PORT_BASE", session.CustomActionData["NGP_PORT_BASE"]}
                };
                string sout, serr;
                success = runCommand(session.CustomActionData["NGP_FILE_NAME"], ngpArgs, envVars, out sout, out serr);
                CommonHelper.Log(null, "ngpsh out: " + sout + " , err: " + serr);
            }
            catch (Exception ex)
            {
                CommonHelper.Log(null, "Exception changeFriendlyName " + ex.Message);
            }

            return success;
        }
        
        [CustomAction]
        public static ActionResult SetDomainName(Session session)
        {
            // Unlike SetDomainFname, an empty domain name is also skipped here, as well as the
            // "__KEEP__" sentinel.
            if (session.CustomActionData["NGP_DOMAIN_NAME"] == "__KEEP__" || session.CustomActionData["NGP_DOMAIN_NAME"] == "")
                return ActionResult.Success;

            int number_of_tries = 5;
            
            for (int id_try = 0; id_try < number_of_tries; ++id_try)
            {
                CommonHelper.Log(null, "Trying out apdateTikets " + id_try + " time.");
                
                if (!updateTikets(session))
                {
                    Thread.Sleep(3000);
                }
                else
                {
                    return ActionResult.Success;
                }
            }

            CommonHelper.Log(null, "Failure apdateTikets!");

            return ActionResult.Failure;
        }

        /// <summary>
        /// Two steps in a fixed order: first a tickets cleanup on the tickets directory, then, only
        /// if that succeeded, a tickets add for the domain and node. If cleanup fails, add is never
        /// attempted and the cleanup output is logged. The node name is passed both as an argument
        /// and through NGP_NODE_NAME.
        /// </summary>
        private static bool updateTikets(Session session)
        {
            var success = false;
            try
            {
                string ticketsDir = session.CustomActionData["NgpTicketsDir"];

                // Trailing backslashes are removed so that the closing quote is not preceded by a
                // backslash.
                if (ticketsDir.EndsWith(@"\"))
                    ticketsDir = ticketsDir.TrimEnd(new char[] {'\\'});

                // Each backslash is then doubled. For example, C:\T\ becomes C:\T after trimming
                // and then C:\\T, and the tool receives "C:\\T".
                ticketsDir = ticketsDir.Replace(@"\", @"\\");

                string ngpArgs = "tickets \"" + ticketsDir + "\" cleanup";

                var envVars = new Dictionary<string, string> {
                    {"NGP_NODE_NAME", session.CustomActionData["NGP_NODE_NAME"]}
                };

                string sout, serr;

                success = runCommand(session.CustomActionData["NGP_FILE_NAME"], ngpArgs, envVars, out sout, out serr);

                if (success)
                {
                    // The domain name is quoted and escaped, but the node name is appended
                    // unquoted. The node name is expected to have passed IsNodeNameValid, which
                    // allows no spaces or quotes.
                    ngpArgs = "tickets \"" + ticketsDir + "\" add \"" + escapeQuotes(session.CustomActionData["NGP_DOMAIN_NAME"]) + "\" " + session.CustomActionData["NGP_NODE_NAME"];

                    envVars = new Dictionary<string, string> {
                    {"NGP_NODE_NAME", session.CustomActionData["NGP_NODE_NAME"]}
                    };

                    string sout1, serr1;

                    success = runCommand(session.CustomActionData["NGP_FILE_NAME"], ngpArgs, envVars, out sout1, out serr1);
                    if (!success)
                        CommonHelper.Log(null, "ngpsh out1: " + sout1 + " , err1: " + serr1);
                    
                }
                else
                {
                    CommonHelper.Log(null, "ngpsh out: " + sout + " , err: " + serr);
                }
            }
            catch (Exception ex)
            {
                CommonHelper.Log(null, "Exception apdateTikets " + ex.Message);
            }

            return success;
        }

        [CustomAction]
        public static ActionResult DeleteRegistryKey(Session session)
        {
            // Removes both the machine-wide and the per-user copies of the two keys. The action
            // always returns Success, whatever the removal does.
            RegistryHelper.RemoveSubKeyTree(new List<RegKey>{
                RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY,
                RegistryHelper.NGP_REGKEY,
                RegistryHelper.HKCU_INSTALL_PROPERTY_INFO_REGKEY,
                RegistryHelper.HKCU_NGP_REGKEY,
            });
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CheckOtherInstallationRunned(Session session)
        {
            // The helper returns "1" when another installation is judged to be running. The dialog
            // is shown and the action fails so that setup stops.
            if (CheckOtherInstallationRunned(session["VersionNT"]) == "1")
            {
                MessageBox.Show(session["OtherInstallationRunnedErr"], session["ProductName"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CheckObvetixNextRunned(Session session)
        {
            // GetProcessesByName matches the process name without the .exe extension, so
            // MainProgramName must hold the bare name. Any number of matches sets the flag to
            // "yes".
            if (Process.GetProcessesByName(session["MainProgramName"]).Length > 0)
                session["IS_AXXONNEXT_RUNNING"] = "yes";
            else
                session["IS_AXXONNEXT_RUNNING"] = "no";

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CopyLogoDirectory(Session session)
        {
            try
            {
                // createPath is false for the top level, so nothing is copied unless the
                // destination folder already exists. A missing source folder is also skipped
                // silently.
                CopyDirectory(Path.Combine(session["SourceDir"], "Lgo"), session["DIR_CLNT_Product.bin"], false);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user as an installer error message, but the action still
                // returns Success, so setup carries on.
                session.Message(InstallMessage.Error, new Record(ex.Message));
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult PrepareDatabasePath(Session session)
        {
            // The result depends only on the second block. A failure to create the tablespace
            // folder is logged and does not fail the action.
            ActionResult Result = ActionResult.Failure;
            string dataBasePath = session["PATH_TO_DATABASE"];
            try
            {
                DirectoryInfo serverTablespacesPath = new DirectoryInfo(Path.Combine(dataBasePath, session["PG_TABLESPACE_FOLDER"]));
                if (!serverTablespacesPath.Exists)
                    serverTablespacesPath.Create();
            }
            catch (Exception ex)
            {
                CommonHelper.Log(session, ex.Message + ex.StackTrace);
            }
            try
            {
                DirectoryInfo vmdaDbPath = new DirectoryInfo(Path.Combine(dataBasePath, session["VMDA_DB_FOLDER"]));
                if (!vmdaDbPath.Exists)
                    vmdaDbPath.Create();
                // The property receives the full absolute path of the folder, even when the folder
                // already existed.
                session["VMDA_DB_DEFAULT_PATH"] = vmdaDbPath.FullName;
                Result = ActionResult.Success;
            }
            catch (Exception ex)
            {
                CommonHelper.Log(session, ex.Message + ex.StackTrace);
            }
            return Result;
        }

        [CustomAction]
        public static ActionResult CheckSharedDatabaseExisting(Session session)
        {
            string configPath = session["CONFIG_PATH"];
            string configFilePath_old1 = Path.Combine(configPath, "Config.shared");
            string installFolderPath_old = Path.Combine(session["INSTALLDIR"], session["SHARED_DATABASE_FOLDER"]);
            string old1DefaultInstallPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Belnorio", "Arkiv", session["SHARED_DATABASE_FOLDER"]);
            // Checks three possible older locations of the shared database, including a subfolder
            // under the 32-bit Program Files folder.
            string[] checkingFolders = new string[] { configFilePath_old1, installFolderPath_old, old1DefaultInstallPath };
            // The scan stops at the first folder that has any file or subfolder and leaves "yes".
            // A missing folder throws, is logged and counts as "no". If no folder has content, the
            // property ends as "no".
            foreach (string folder in checkingFolders)
            {
                try
                {
                    DirectoryInfo Dir = new DirectoryInfo(folder);
                    if (Dir.GetFiles().Length > 0 || Dir.GetDirectories().Length > 0)
                    {
                        session["IS_PREVIOUS_SHARED_DATABASE_EXIST"] = "yes";
                        break;
                    }
                    else
                        session["IS_PREVIOUS_SHARED_DATABASE_EXIST"] = "no";
                }
                catch (Exception ex)
                {
                    session["IS_PREVIOUS_SHARED_DATABASE_EXIST"] = "no";
                    CommonHelper.Log(session, ex.Message);
                }
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult SetNgpNodeName(Session session)
        {
            try
            {
                string machine_name = session["ComputerName"];
                CommonHelper.Log(session, "Machine name: " + machine_name);
                string node_name = session["NGP_NODE_NAME"];
                // When no node name was entered, the machine name is used. For example, a computer
                // named WS_01 yields an invalid node name because of the underscore.
                if (string.IsNullOrEmpty(node_name))
                {
                    node_name = machine_name;
                };
                if (IsNodeNameValid(node_name))
                {
                    session["IS_NGP_NODE_NAME_VALID"] = "1";
                }
                else
                {
                    session["IS_NGP_NODE_NAME_VALID"] = "0";
                }
                // The chosen name is stored even when it is invalid. A later ValidateNgpNodeName
                // then checks the same stored value.
                session["NGP_NODE_NAME"] = node_name;
            }
            catch (Exception ex)
            {
                CommonHelper.Log(session, "Exception: " + ex.Message);
                session["IS_NGP_NODE_NAME_VALID"] = "0";
            }

            // Failure is returned whenever the flag is not "1". This covers both an invalid name
            // and an exception.
            if (session["IS_NGP_NODE_NAME_VALID"] != "1")
                return ActionResult.Failure;
            return ActionResult.Success;
        }
        /// <summary>
        /// Unlike SetNgpNodeName, this action always returns Success and reports the outcome only
        /// through IS_NGP_NODE_NAME_VALID, with no fallback to the machine name.
        /// </summary>
        [CustomAction]
        public static ActionResult ValidateNgpNodeName(Session session)
        {
            try
            {
                if (IsNodeNameValid(session["NGP_NODE_NAME"]))
                {
                    session["IS_NGP_NODE_NAME_VALID"] = "1";
                }
                else
                {
                    session["IS_NGP_NODE_NAME_VALID"] = "0";
                }
            }
            catch (Exception ex)
            {
                CommonHelper.Log(session, "Exception: " + ex.Message);
                session["IS_NGP_NODE_NAME_VALID"] = "0";
            }

            return ActionResult.Success;
        }

        private static bool IsNodeNameValid(string nodeName)
        {
            // допускается ввод только ASCII-символов
            try
            {
                // Allows 1 to 63 letters, digits and hyphens, with a letter or digit at both ends.
                // "node-1" passes, while "-node", "node-" and a 64-character name fail. The whole
                // group is optional, so an empty string also matches. A null name makes
                // Regex.Match throw, and the catch turns that into false.
                return Regex.Match(nodeName
                    , @"^(?:[A-Za-z0-9][A-Za-z0-9\-]{0,61}[A-Za-z0-9]|[A-Za-z0-9])?$").Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies recursively and overwrites existing files. Subfolders are always created in the
        /// destination, because the recursive call passes createPath as true.
        /// </summary>
        public static void CopyDirectory(string srcPath, string dstPath, bool createPath)
        {
            if (!Directory.Exists(srcPath))
                return;
            if (createPath)
                Directory.CreateDirectory(dstPath);

            if (Directory.Exists(dstPath))
            {
                string[] files = Directory.GetFiles(srcPath);
                foreach (string file in files)
                {
                    string name = Path.GetFileName(file);
                    string dest = Path.Combine(dstPath, name);
                    File.Copy(file, dest, true);
                }

                string[] folders = Directory.GetDirectories(srcPath);
                foreach (string folder in folders)
                {
                    string name = Path.GetFileName(folder);
                    string dest = Path.Combine(dstPath, name);
                    CopyDirectory(folder, dest, true);
                }
            }
        }

        /// <summary>
        /// Returns "1" or "0" as a string for the immediate action above. When winVer is "500", it
        /// counts all msiexec processes and reports a conflict above four. On other versions, it
        /// uses WMI to count msiexec processes whose command line mentions Product.cab, and more
        /// than one counts as a conflict. A process whose CommandLine cannot be read is not
        /// counted. Any exception is written to the console and the method returns "0".
        /// </summary>
        public static string CheckOtherInstallationRunned(string winVer)
        {
            string fileName = "msiexec.exe";
            string cabName = "Product.cab";
            int msiCounter = 0;
            try
            {
                if (winVer == "500")
                {
                    Process[] processList = Process.GetProcessesByName("msiexec");
                    if (processList.Length > 4)
                        return "1";
                }
                else
                {
                    var searcher = new ManagementObjectSearcher(String.Format("select CommandLine from Win32_Process where Name='{0}'", fileName));
                    foreach (var item in searcher.Get())
                    {
                        if (Convert.ToString(((ManagementObject)item)["CommandLine"]).Contains(cabName))
                        {
                            msiCounter++;
                        }
                    }
                    if (msiCounter > 1)
                    {
                        return "1";
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception " + ex.Message);
            }

            return "0";
        }

        /// <summary>
        /// Each folder is deleted on its own, so one failure is logged and the rest are still
        /// tried. Folders that do not exist are skipped. The method always returns Success.
        /// </summary>
        public static ActionResult DeleteAll(Session session, string[] dirList)
        {
            foreach (string d in dirList)
            {
                CommonHelper.Log(session, "Trying to delete " + d);
                try
                {
                    if (Directory.Exists(d))
                    {
                        Directory.Delete(d, true);
                        CommonHelper.Log(session, d + " has been successfully deleted");
                    }
                }
                catch (Exception ex)
                {
                    CommonHelper.Log(session, "Failed to delete " + d + ": " + ex.Message);
                }
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult DeleteAll(Session session)
        {
            // Uses CustomActionData, so it must run deferred. The logger receives no session, as
            // in the other deferred actions here.
            return DeleteAll(null, new string[] {
                    session.CustomActionData["INSTALLDIR"], session.CustomActionData["CONFIG_PATH"],
                    Path.Combine(session.CustomActionData["LocalAppDataFolder"], session.CustomActionData["CompanyName"])
                });
        }

        [CustomAction]
        public static ActionResult ClearWrongContentType(Session session)
        {
            // Workaround. 
            // It's a bad praxe to use custom action but we definitly want to clean up our mess. Just one Validate or add columns to component table.
            return ClearWrongContentType();
        }

        private static ActionResult ClearWrongContentType()
        {
            try
            {
                // The key is opened writable because subkeys are deleted below. If the key cannot
                // be opened, the resulting exception is caught and the action returns Failure.
                using (var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Mime\\Database\\Content Type", true))
                foreach (var subKey in key.GetSubKeyNames())
                {
                    // A round trip through ASCII turns every non-ASCII character into '?', so only
                    // names with non-ASCII characters fail the comparison. For example, text/plain
                    // is kept, while a name with a Cyrillic letter is deleted with its whole
                    // subtree.
                    if (Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(subKey)) != subKey)
                    {
                        CommonHelper.Log(null, "Found wrong content type: " + subKey);
                        key.DeleteSubKeyTree(subKey);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonHelper.Log(null, "Can't check content typea: " + ex.Message + ex.StackTrace);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult SaveServerDebugLevel(Session session)
        {
            //чтение значения debug-level из реестра
            string logLevel = GetNgpParamValue(session, "debug-level");

            // When the service options hold no debug-level, INFO is saved so that
            // GetServerDebugLevel always finds a value. Errors during saving are only logged, and
            // the action still succeeds.
            if (string.IsNullOrEmpty(logLevel))
            {
                logLevel = "INFO";
            }

            try
            {
                var regValue = RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("ServerDebugLevel");
                //регистрируем в реестре
                regValue.SetData(logLevel);
                CommonHelper.Log(session, string.Format("[SaveServerDebugLevel] Saved server logging options value = {0} to the registry = {1}", logLevel, regValue.RegKey.FullPath));
            }
            catch (Exception exc)
            {
                CommonHelper.Log(session, "[SaveServerDebugLevel] Failed to save server logging options due to the exception: " + exc.Message);
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult GetServerDebugLevel(Session session)
        {
            CommonHelper.Log(session, "Begin GetServerDebugLevel CA");
            // Pairs with SaveServerDebugLevel: the value saved there is read here once and then
            // deleted.
            RegValueStr regValue = RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("ServerDebugLevel");
            // The property value is the fallback. It is replaced only by a registry value that
            // IsValidLogLevel accepts. For example, "debug" is accepted case-insensitively and
            // passed on as "debug", while "verbose" is ignored.
            string logLevel = session["NGP_DEFAULT_DEBUG_LEVEL"];
            string logMessage = "GetServerDebugLevel: can not load server logging options.";
            try
            {
                if (regValue.IsExist() && IsValidLogLevel(regValue.GetDataOrStrEmpty()))
                {
                    logLevel = regValue.GetDataOrStrEmpty();
                    CommonHelper.Log(session, "GetServerDebugLevel: server logging options successfully loaded.");
                }
                else
                {
                    CommonHelper.Log(session, logMessage + " Value 'ServerDebugLevel' not exist or doesn't match.");
                }
            }
            catch (Exception exc)
            {
                CommonHelper.Log(session, logMessage + " Unexpected error: " + exc.Message + ".");
            }

            CommonHelper.Log(session, "Use NGP_DEFAULT_DEBUG_LEVEL='" + logLevel + "' (default is '" + session["NGP_DEFAULT_DEBUG_LEVEL"] + "')");
            
            session["NGP_DEFAULT_DEBUG_LEVEL"] = logLevel;

            try
            {
                // The registry value is deleted even when it was rejected or unreadable, so a
                // stale level is never used on a later run.
                regValue.Delete();
            }
            catch (Exception exc)
            {
                CommonHelper.Log(session, "GetServerDebugLevel: can not delete temporary registry value 'ServerDebugLevel'. " + exc.Message);
            }

            CommonHelper.Log(session, "End GetServerDebugLevel CA");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult GetClientDebugLevel(Session session)
        {
            CommonHelper.Log(session, "Begin GetClientDebugLevel CA");
            RegValueStr regValue = RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("ClientDebugLevel");
            // Same flow as GetServerDebugLevel, but for the client level. It consumes the
            // ClientDebugLevel value written by SaveClientDebugLevel.
            string logLevel = session["CLIENT_DEFAULT_DEBUG_LEVEL"];
            string logMessage = "GetClientDebugLevel: can not load client logging options.";
            try
            {
                if ((regValue.IsExist()) && IsValidLogLevel(regValue.GetDataOrStrEmpty()))
                {
                    logLevel = regValue.GetDataOrStrEmpty();
                    CommonHelper.Log(session, "GetClientDebugLevel: client logging options successfully loaded.");
                }
                else
                {
                    CommonHelper.Log(session, logMessage + " Value 'ClientDebugLevel' not exist or doesn't match.");
                }
            }
            catch (Exception exc)
            {
                CommonHelper.Log(session, logMessage + " Unexpected error: " + exc.Message + ".");
            }
                
            CommonHelper.Log(session, "Use CLIENT_DEFAULT_DEBUG_LEVEL='" + logLevel + "' (default is '" + session["CLIENT_DEFAULT_DEBUG_LEVEL"] + "')");
            
            session["CLIENT_DEFAULT_DEBUG_LEVEL"] = logLevel;
            
            try
            {
                regValue.Delete();
            }
            catch (Exception exc)
            {
                CommonHelper.Log(session, "GetClientDebugLevel: can not delete temporary registry value 'ClientDebugLevel'. " + exc.Message);
            }

            CommonHelper.Log(session, "End GetClientDebugLevel CA");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult SaveClientDebugLevel(Session session)
        {
            CommonHelper.Log(session, "Begin GetClientDebugLevel CA");
            // Starts from the session property, so a config file with no level element leaves that
            // value unchanged.
            string logLevel = session["CLIENT_DEFAULT_DEBUG_LEVEL"];

            try
            {
                CommonHelper.Log(session, "GetClientDebugLevel: config loaded: " + session["CONFIG_FILE"]);
                using (FileStream fs = new FileStream(session["CONFIG_FILE"], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    XDocument doc = XDocument.Load(fs);

                    // Every level element is visited, and each one overwrites the previous value,
                    // so the last element in document order wins. For example, INFO followed by
                    // DEBUG saves DEBUG. A level element without a value attribute throws, so
                    // nothing is saved.
                    foreach (XElement xml in doc.Descendants("level"))
                    {
                        logLevel = xml.Attribute("value").Value.ToString();
                    }

                }

                // The level is saved without checking it against IsValidLogLevel.
                // GetClientDebugLevel performs that check when reading it back.
                var regValue = RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("ClientDebugLevel");
                //регистрируем в смешанном реестре
                regValue.SetData(logLevel);
                CommonHelper.Log(session, "[SaveClientDebugLevel] Saved client logging options value = " + logLevel + " to the registry = " + regValue.RegKey.FullPath);
            }
            catch (Exception exc)
            {
                CommonHelper.Log(session, "[SaveClientDebugLevel] Failed to save client logging options due to the exception: " + exc.Message);
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult trayToolKill(Session session)
        {
            CommonHelper.Log(null, "Begin TrayTool.TaskKill");
            try
            {
                // Matches the exact, case-sensitive process name TrayTool and stops only the first
                // such process found. Failures are logged, and the action still succeeds.
                var proc = Process.GetProcesses().FirstOrDefault(pProcess => pProcess.ProcessName.Equals("TrayTool"));
                if (proc != null)
                    {
                        CommonHelper.Log(null, "Found old process");
                        proc.Kill();
                    }
            }
            catch (Exception ex)
            {
                CommonHelper.Log(null, "Can't kill TrayTool process " + ex.Message);
            }

            CommonHelper.Log(null, "End TrayTool.TaskKill");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult FixWebBrowserVersion(Session session)
        {
            try
            {
                const string REGKEY_BROWSER_EMULATION = @"\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
                string mainProgramName = session["MAIN_PROGRAM_NAME"];
                // Builds a full path under HKEY_LOCAL_MACHINE, using the 32-bit view prefix when a
                // 32-bit process runs on a 64-bit system.
                string ieKeyPath = getPathOfLocalMachineSoftware() + @"Microsoft\Internet Explorer";
                // Nothing is written when MAIN_PROGRAM_NAME is empty, and the action still
                // succeeds.
                if (!string.IsNullOrEmpty(mainProgramName))
                {
                    mainProgramName += ".exe";
                    // Registry.SetValue creates the FEATURE_BROWSER_EMULATION key if it is
                    // missing. It writes an integer value named after the executable, with the
                    // mode computed by getIEBrowserVersion.
                    Registry.SetValue(ieKeyPath + REGKEY_BROWSER_EMULATION, mainProgramName, getIEBrowserVersion(ieKeyPath));
                }
            }
            catch (Exception ex)
            {
                CommonHelper.Log(null, "Can't fix IE version for web browser control: " + ex.Message + ex.StackTrace);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ReadSavedServerParamsFromRegistry(Session session)
        {
            CommonHelper.Log(session, "Begin ReadSavedServerParamsFromRegistry CA");

            // Each option overwrites its property only when it is found. Otherwise the property
            // keeps its current value. Every call reads and parses NTServiceOpts again.
            string ngpAltAddr = GetNgpParamValue(session, "ngp-alt-addr");
            if (!string.IsNullOrEmpty(ngpAltAddr))
            {
                session["NGP_ALT_ADDR"] = ngpAltAddr;
            }

            string ngpPortBase = GetNgpParamValue(session, "ngp-port-base");
            if (!string.IsNullOrEmpty(ngpPortBase))
            {
                // The port base goes into both the dialog property and the NGP_ property, so
                // ValidatePortRange starts from the saved value.
                session["PORT_RANGE_START"] = ngpPortBase;
                session["NGP_PORT_BASE"] = ngpPortBase;
            }

            string ngpPortSpan = GetNgpParamValue(session, "ngp-port-span");
            if (!string.IsNullOrEmpty(ngpPortSpan))
            {
                session["PORT_RANGE_COUNT"] = ngpPortSpan;
                session["NGP_PORT_SPAN"] = ngpPortSpan;
            }

            string ngpIfaceWhiteList = GetNgpParamValue(session, "ngp-iface-whitelist");
            if (!string.IsNullOrEmpty(ngpIfaceWhiteList))
            {
                session["NGP_IFACE_WHITELIST"] = ngpIfaceWhiteList;
            }
            
            string ngpNodeName = GetNgpParamValue(session, "ngp-node-name");
            if (!string.IsNullOrEmpty(ngpNodeName))
            {
                session["NGP_NODE_NAME"] = ngpNodeName;
            }
           

            return ActionResult.Success;
        }

        
        #region Private Functions
        /// <summary>
        /// Reads the service option string and returns the trimmed value of the first option whose
        /// name matches exactly, or an empty string. For example, "--ngp-port-base=20000
        /// --ngp-node-name=n1" splits on "--" into "", "ngp-port-base=20000 " and
        /// "ngp-node-name=n1", so ngp-port-base returns "20000". A value containing '=' is cut at
        /// that character.
        /// </summary>
        public static string GetNgpParamValue(Session loggingSession, string param_name)
        {
            CommonHelper.Log(loggingSession, string.Format("GetNgpParamValue: try to get server option \"{0}\"", param_name));
            string result = string.Empty;
            try
            {
                RegValueStr regValue = RegistryHelper.NGP_REGKEY.GetStrValue("NTServiceOpts");
                result = regValue.GetDataOrStrEmpty();
                // When the option string is missing or empty, the method returns early, and every
                // caller falls back to its own default.
                if (result == string.Empty)
                {
                    CommonHelper.Log(loggingSession, "Server options is not set.");
                    return string.Empty;
                }

                CommonHelper.Log(loggingSession, "Readed server options: " + result);
                string[] parms = result.Split(new string[] { "--" }, StringSplitOptions.None);
                foreach (string parm in parms)
                {
                    if (!string.IsNullOrEmpty(parm))
                    {
                        string[] param_parts = parm.Split('=');
                        if (param_parts.Length > 1 && param_parts[0] == param_name)
                        {
                            CommonHelper.Log(loggingSession, "Found server option value: " + param_parts[1]);
                            return param_parts[1].Trim();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonHelper.Log(loggingSession, "GetNgpParamValue: can not get server option. " + ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads four version values under the key and keeps the highest major number as the
        /// emulation mode. A version of 11.0.9600 gives 11 and returns 11001. A version of 9 gives
        /// 9999, and 8 gives 8888. Anything lower, including a missing key, gives 7000.
        /// </summary>
        private static int getIEBrowserVersion(string ieKeyPath)
        {
            // https://msdn.microsoft.com/en-us/library/ee330730(v=vs.85).aspx#browser_emulation
            // http://stackoverflow.com/questions/17922711/what-is-the-difference-among-version-svcversion-w2kversion-in-cs

            // IE10: Version property is always 9.0.8xxx.xxxx
            // IE11: which gets reported in the Version as the final IE version, even in single-document mode (it doesn't use the value of either svcVersion or Version)
            string[] versionsInPriority = new string[] { "svcVersion", "svcUpdateVersion", "Version", "W2kVersion" };
            int maxVersion = 0;

            for (int i = 0; i < versionsInPriority.Length; ++i)
            {
                // A missing value returns the default "0". A missing key makes GetValue return
                // null, and Convert.ToString turns that into an empty string, which is skipped.
                string version_value = Convert.ToString(Registry.GetValue(ieKeyPath, versionsInPriority[i], "0"));
                // Convert.ToString("11.2.123") = "11.2.123" ; Convert.ToString(11.0) = "11" ; Convert.ToString(null) = "" ; Convert.ToString({5,t}) = ""
                if (!string.IsNullOrEmpty(version_value))
                {
                    // Only the part before the first dot is parsed. For example, "11.0.9600.18666"
                    // becomes "11". A non-numeric value fails TryParse and is ignored.
                    int delimPos = version_value.IndexOf('.');
                    if (delimPos > 0)
                    {
                        version_value = version_value.Substring(0, delimPos);
                    }

                    int currVersion;
                    if (Int32.TryParse(version_value, out currVersion))
                    {
                        maxVersion = Math.Max(maxVersion, currVersion);
                    }
                }
            }
            if (maxVersion > 9)
            {
                return maxVersion * 1000 + 1; // Hihgest possible value, use emulation of the highest possible version 
            }
            else if (maxVersion > 7)
            {
                return maxVersion * 1111; // Just use emulation of the detected version
            }
            else
            {
                return 7000; // Only IE7 version supported
            }
        }

        /// <summary>
        /// Only double quotes are escaped. Backslashes, including one just before a quote, are
        /// passed through unchanged. Null is returned as null.
        /// </summary>
        private static string escapeQuotes(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\"", "\\\"");
        }

        /// <summary>
        /// Runs the command with the extra environment variables and collects stdout and stderr.
        /// Success means exit code 0. A non-zero code is logged with the full command line. An
        /// exception becomes a false result, with its message returned as the error output.
        /// </summary>
        private static bool runCommand(string command, string param, Dictionary<string, string> envVars, out string sout, out string serr)
        {
            try
            {
                ConsoleSubprocess cp = new ConsoleSubprocess(command, param, envVars, null);
                cp.Execute();

                serr = cp.StdErr;
                sout = cp.StdOut;

                if (cp.ExitCode != 0)
                {
                    CommonHelper.Log(null, String.Format("Command {0} {1} returned {2}", command, param, cp.ExitCode));    
                }
                
                return (cp.ExitCode == 0);
            }
            catch (Exception ex)
            {
                serr = ex.Message;
                sout = string.Empty;
                return false;
            }
        }

        private static string getPathOfLocalMachineSoftware()
        {
            return Registry.LocalMachine.Name + @"\" + getSoftwareSubKey();
        }

        private static string getSoftwareSubKey()
        {
            // The 32-bit view prefix is used only for a 32-bit process on a 64-bit system. Both
            // 64-bit processes and 32-bit systems use the plain SOFTWARE prefix.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                return SOFTWARE_SUB_KEY_WIN64;
            return SOFTWARE_SUB_KEY;
        }

        private static bool IsValidLogLevel(string logLevel)
        {
            string[] supportedLogLevels = new string[] { "OFF", "ERROR"
                , "WARN", "INFO", "DEBUG"
                , "TRACE", "ALL" };
            // Case-insensitive ordinal comparison, so "info" and "Info" both pass. An empty string
            // matches none of the names.
            return supportedLogLevels.Any(x => String.Compare(x, logLevel, StringComparison.OrdinalIgnoreCase) == 0);
        }
        #endregion
    }
}
