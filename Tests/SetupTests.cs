using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using NUnit.Framework;
using Setup;

namespace Tests
{
    [TestFixture]
    public class SetupTests
    {
        string _dir;

        [SetUp]
        public void SetUp() { _dir = Programs.TempDir(); }

        [TearDown]
        public void TearDown() { Directory.Delete(_dir, true); }

        [Test]
        public void SilentInstallRunsMsiexecOnTheProductWithTheCommandLinesProperties()
        {
            // The package: setup with what it loads, the msiexec stand-in and product.msi.
            foreach (var file in Directory.GetFiles(Programs.BinDir).Where(f => f.EndsWith(".dll") || f.Contains("setup.exe") || f.EndsWith(".so") || f.EndsWith("msiexec.exe")))
                File.Copy(file, Path.Combine(_dir, Path.GetFileName(file)));
            Directory.CreateDirectory(Path.Combine(_dir, "Languages/Setup/en"));
            File.Copy(Path.Combine(Programs.BinDir, "Languages/Setup/en/Redist.resources.dll"), Path.Combine(_dir, "Languages/Setup/en/Redist.resources.dll"));
            File.WriteAllText(Path.Combine(_dir, "product.msi"), "package");
            Directory.CreateDirectory(Path.Combine(_dir, "tmp"));
            var start = new System.Diagnostics.ProcessStartInfo(Path.Combine(_dir, "setup.exe"), "/quiet /nooscheck /installtype=client \"/cmd=SERVER_NAME='node 1'\"")
            {
                UseShellExecute = false, WorkingDirectory = _dir
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_dir, "registry");
            start.EnvironmentVariables["TEMP"] = Path.Combine(_dir, "tmp");
            start.EnvironmentVariables["MSIEXEC_RECORD"] = Path.Combine(_dir, "msiexec.record");
            using (var process = System.Diagnostics.Process.Start(start))
            {
                process.WaitForExit();
                Assert.That(process.ExitCode, Is.EqualTo(0));
            }

            var record = File.ReadAllLines(Path.Combine(_dir, "msiexec.record"));
            Assert.That(record.Length, Is.EqualTo(1));
            StringAssert.Contains("/i \"" + Path.Combine(_dir, "product.msi") + "\" ui=quiet /norestart CMD_INSTALLTYPE=Client RAFT_FEATURE=0", record[0]);
            StringAssert.EndsWith("NOOSCHECK=1 SERVER_NAME=node 1 INSTALLTYPE=Client", record[0]);
        }

        [TestCase("msiexec.exe")]
        [TestCase("MsiExec.exe")]
        public void UninstallRunsTheProductsUninstallStringThroughMsiexec(string installer)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(Constants.ProductUninstallRegKey))
                key.SetValue("UninstallString", installer + " /X{3F2504E0-4F89-11D3-9A0C-0305E82C3301}");
            var record = Path.Combine(_dir, "msiexec.record");
            Environment.SetEnvironmentVariable("MSIEXEC_RECORD", record);
            string directory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Programs.BinDir;
            Program.IsSilentInstall = true;
            Program.IsToRemoveAll = true;
            Program.CurrentInstallCommandLine = "";
            try
            {
                typeof(Program).Assembly.GetType("Setup.InstallerActions").GetMethod("UninstallProduct", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            }
            finally
            {
                Environment.CurrentDirectory = directory;
                Environment.SetEnvironmentVariable("MSIEXEC_RECORD", null);
                Registry.LocalMachine.DeleteSubKeyTree(Constants.ProductUninstallRegKey);
            }
            StringAssert.EndsWith("/x \"{3F2504E0-4F89-11D3-9A0C-0305E82C3301}\" ui=quiet REMOVEALL=yes REMOVE=ALL /norestart", File.ReadAllText(record).Trim());
        }

        [Test]
        public void ASwitchInTheCommandLineLeavesTheFollowingParametersToBeRemoved()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(Constants.ProductSetupPropertyRegKey))
                key.SetValue("INSTALLTYPE", "Client");
            Program.CurrentInstallCommandLine = " /norestart INSTALLTYPE=\"Client\"";
            try
            {
                typeof(Program).Assembly.GetType("Setup.RegistryParams").GetMethod("RemoveParamsFromRegistry").Invoke(null, null);
            }
            finally
            {
                Program.CurrentInstallCommandLine = "";
            }
            using (var key = Registry.LocalMachine.OpenSubKey(Constants.ProductSetupPropertyRegKey))
                Assert.That(key.GetValue("INSTALLTYPE"), Is.Null);
        }

        [Test]
        public void QueuedFileRenamesMeanARestartIsPending()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\Control\Session Manager"))
                key.SetValue("PendingFileRenameOperations", new[] { @"\??\C:\old.dll", "" }, RegistryValueKind.MultiString);
            try
            {
                Assert.That(typeof(Program).GetMethod("IsRestartPending", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null), Is.True);
            }
            finally
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Session Manager", true))
                    key.DeleteValue("PendingFileRenameOperations");
            }
        }

        [Test]
        public void TheFirstArgumentNamingAnActionDecides()
        {
            Assert.That(new CommandParams(new[] { "/lang=en", "/r", "/x" }).Action, Is.EqualTo(Constants.InstallationAction.Repair));
            Assert.That(new CommandParams(new[] { "/installtype=server", "/installtype=RaftServer" }).INSTALLTYPE, Is.EqualTo(Constants.InstallType.RaftServer));
        }

        [Test]
        public void OnlyServerInstallsPreselectTheDatabaseAndOnlyRaftAddsTheLauncher()
        {
            Func<Constants.InstallType, DataRow[]> rows = type => new InstallationTable(type, SetupOSInfo.Platform.amd64).InstallationTbl.Rows.Cast<DataRow>().ToArray();
            Assert.That(rows(Constants.InstallType.Client).Single(r => (string)r["ID"] == "Postgres")["IsToInstall"], Is.False);
            Assert.That(rows(Constants.InstallType.ServerClient).Single(r => (string)r["ID"] == "Postgres")["IsToInstall"], Is.True);
            Assert.That(rows(Constants.InstallType.ServerClient).Any(r => (string)r["ID"] == "RaftLauncher_x64"), Is.False);
            Assert.That(rows(Constants.InstallType.RaftServer).Any(r => (string)r["ID"] == "RaftLauncher_x64"), Is.True);
        }

        [Test]
        public void AnAddOrRemoveListLeavesInstalledComponentsAlone()
        {
            var table = new WorkingTable(Constants.InstallType.ServerClient, SetupOSInfo.Platform.amd64);
            foreach (DataRow row in table.InstallationTbl.Rows)
                row["InstallStatus"] = (string)row["ID"] == "Postgres" ? Constants.InstallStatus.Installed : Constants.InstallStatus.Absent;
            table.SetIsToInstall("Postgres Acrobat", false);
            Func<string, object> isToInstall = id => table.InstallationTbl.Rows.Cast<DataRow>().Single(r => (string)r["ID"] == id)["IsToInstall"];
            Assert.That(isToInstall("Postgres"), Is.True);
            Assert.That(isToInstall("Acrobat"), Is.False);
        }
    }
}
