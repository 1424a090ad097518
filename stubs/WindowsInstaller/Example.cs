/*
 * Example for the Windows Installer host stand-in (InstallSession): calls each of 016's 29 custom
 * actions the way Windows Installer would, on input made here in a folder under the temp folder
 * (and the registry), and prints each result, the properties it set and its log; then
 * ValidatePortRange once more with an invalid port range. Run it from bin/ under a display (the
 * actions' error boxes are WinForms), with MONO_IOMAP=all.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ZenteTix;

namespace WindowsInstaller
{
    public static class Example
    {
        private static string _dir;

        public static int Main()
        {
            _dir = Path.Combine(Path.GetTempPath(), "zentetix-example");
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
            // The product's folder, with the licence tool under the name 016 calls it by.
            string install = file("install/bin/ls_tool.exe", null).Replace("bin/ls_tool.exe", "");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LS_tool.exe"), install + "bin/ls_tool.exe", true);
            // CheckLicenseFile reads the key from the machine's common data folder.
            string vendorData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Belnorio");
            bool vendorDataMade = !Directory.Exists(vendorData);
            string key = Path.Combine(vendorData, "Arkiv", "Tickets", "license.key");
            if (!File.Exists(key))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(key));
                File.WriteAllText(key, "an example key");
            }
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Belnorio\NGP", "NTServiceOpts", "--ngp-port-base=20000 --ngp-port-span=100 --debug-level=DEBUG --ngp-node-name=node-1");
            // Mono's registry takes '/' in a key name for a separator, so these content types have none.
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Mime\Database\Content Type\audio", "Extension", ".wav");
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Mime\Database\Content Type\аудио", "Extension", ".wav");
            const string ca = "CustomActions", config = "ConfigCustomActions", domain = "DomainCustomActions";
            string messages = "ProductName=Arkiv|WrongPortRange_ErrorIntParsing=The port range must be numbers.|WrongPortRange_PortCount=The range must hold 20 ports and end below 65536.";

            run(ca, "ValidatePortRange", false, messages + "|PORT_RANGE_START=020000|PORT_RANGE_COUNT=100");
            run(ca, "ValidateRaftParameters", false, "RAFT_CONFIG_POSTGRES_PORT=49998|RAFT_CONFIG_POSTGRES_HOSTANAME=::1|RAFT_CONFIG_BACKUP_COMMON_PATH=" + dir("backup"));
            run(ca, "SetNgpNodeName", false, "ComputerName=node-1|NGP_NODE_NAME=");
            run(ca, "ValidateNgpNodeName", false, "NGP_NODE_NAME=node-1");
            run(ca, "CheckSharedDatabaseExisting", false, "CONFIG_PATH=" + dir("config") + "|INSTALLDIR=" + install + "|SHARED_DATABASE_FOLDER=SharedDatabase", file("config/Config.shared/db", "x"));
            run(domain, "SilentSetDomainNameType", false, "RAFT_FEATURE=0|IS_PREVIOUS_SHARED_DATABASE_EXIST=no");
            run(domain, "GenerateDomainId", false, "DOMAIN_NAME_TYPE=NewDomain");
            run(config, "GetOldConfigurationPath", false, "ProgramFilesFolder=" + dir("pf") + "|REG_CONFIG_PATH_36=" + dir("old"), file("old/Config/config_repo/repo", "x"));
            run(config, "CheckNewConfigPathIsEmpty", false, "CONFIG_PATH=" + dir("config"), file("config/Config.local/local", "x"));
            run(config, "MigrateConfiguration", false, "ProductName=Arkiv|OLD_CONFIG_PATH=" + dir("old") + "|INSTALLDIR=" + install + "|NGP_PORT_BASE=20000");
            run(config, "CheckLicenseFile", false, "INSTALLDIR=" + install);
            run(config, "ClearConfig", true, "CONFIG_PATH=" + dir("clear"), file("clear/Config.local/a", "x"), file("clear/Config.shared/b", "x"), file("clear/Tickets/license.key", "x"), file("clear/Tickets/t1.ticket", "x"));
            run(ca, "SetDomainFname", true, "NGP_DOMAIN_FRIENDLY_NAME=__KEEP__|NGP_FILE_NAME=ngpsh|NGP_IFACE_WHITELIST=|NGP_PORT_BASE=20000");
            run(ca, "SetDomainName", true, "NGP_DOMAIN_NAME=__KEEP__|NGP_FILE_NAME=ngpsh|NgpTicketsDir=" + dir("clear/Tickets") + "|NGP_NODE_NAME=node-1");
            run(ca, "SetDomainName", true, "NGP_DOMAIN_NAME=" + Guid.NewGuid() + "|NGP_FILE_NAME=ngpsh|NgpTicketsDir=" + dir("clear/Tickets") + "|NGP_NODE_NAME=node-1");
            run(ca, "CheckOtherInstallationRunned", false, "VersionNT=603|OtherInstallationRunnedErr=Another installation is running.|ProductName=Arkiv");
            run(ca, "CheckObvetixNextRunned", false, "MainProgramName=Arkiv");
            run(ca, "CopyLogoDirectory", false, "SourceDir=" + dir("src") + "|DIR_CLNT_Product.bin=" + dir("client/bin"), file("src/Lgo/logo.png", "png"), file("client/bin/Arkiv.exe", "x"));
            run(ca, "PrepareDatabasePath", false, "PATH_TO_DATABASE=" + dir("db") + "|PG_TABLESPACE_FOLDER=tablespaces|VMDA_DB_FOLDER=vmda");
            run(ca, "ClearWrongContentType", false, "");
            run(ca, "SaveServerDebugLevel", false, "");
            run(ca, "GetServerDebugLevel", false, "NGP_DEFAULT_DEBUG_LEVEL=INFO");
            run(ca, "SaveClientDebugLevel", false, "CLIENT_DEFAULT_DEBUG_LEVEL=INFO|CONFIG_FILE=" + file("client.config", "<log4net><root><level value=\"INFO\"/></root><logger><level value=\"WARN\"/></logger></log4net>"));
            run(ca, "GetClientDebugLevel", false, "CLIENT_DEFAULT_DEBUG_LEVEL=INFO");
            run(ca, "ReadSavedServerParamsFromRegistry", false, "");
            run(ca, "FixWebBrowserVersion", false, "MAIN_PROGRAM_NAME=Arkiv");
            run(ca, "trayToolKill", false, "");
            run("ServiceCustomActions", "StartSeclogonService", false, "");
            run(ca, "DeleteAll", true, "INSTALLDIR=" + dir("del/install") + "|CONFIG_PATH=" + dir("del/config") + "|LocalAppDataFolder=" + dir("del/local") + "|CompanyName=Belnorio",
                file("del/install/bin/a", "x"), file("del/local/Belnorio/b", "x"));
            run(ca, "DeleteRegistryKey", false, "");

            Console.WriteLine("-- a harmless mistake: a port range that ends past 65535");
            run(ca, "ValidatePortRange", false, messages + "|PORT_RANGE_START=65500|PORT_RANGE_COUNT=100");
            if (vendorDataMade)
                Directory.Delete(vendorData, true);
            return 0;
        }

        /// <summary>Runs one action with the properties "NAME=value|...".</summary>
        private static void run(string type, string action, bool deferred, string properties, params string[] inputFiles)
        {
            var session = new InstallSession(properties, deferred);
            var before = session.Properties.ToDictionary(p => p.Key, p => p.Value);
            long logLength = File.Exists(CommonHelper.LogFilePath) ? new FileInfo(CommonHelper.LogFilePath).Length : 0;
            int result = session.Run("ZenteTix!ZenteTix." + type + "." + action);
            Console.WriteLine("== {0}.{1} ({2}): {3} {4}", type, action, deferred ? "deferred" : "immediate", result, result == 0 ? "success" : "failure");
            foreach (var property in session.Properties.Where(p => !before.ContainsKey(p.Key) || before[p.Key] != p.Value))
                Console.WriteLine("   set {0} = {1}", property.Key, property.Value);
            foreach (string line in session.Log)
                Console.WriteLine("   log {0}", line);
            // What the action logged without the session (deferred actions) went only to its log file.
            if (File.Exists(CommonHelper.LogFilePath))
            using (var log = new StreamReader(CommonHelper.LogFilePath))
            {
                log.BaseStream.Seek(logLength, SeekOrigin.Begin);
                foreach (string line in log.ReadToEnd().Split('\n').Select(l => l.Length > 22 ? l.Substring(22) : l))
                    if (line.Length > 0 && !session.Log.Any(l => l.EndsWith(line)))
                        Console.WriteLine("   file {0}", line);
            }
        }

        private static string dir(string path)
        {
            return Directory.CreateDirectory(Path.Combine(_dir, path)).FullName;
        }

        private static string file(string path, string text)
        {
            string full = Path.Combine(_dir, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            if (text != null)
                File.WriteAllText(full, text);
            return full;
        }
    }
}
