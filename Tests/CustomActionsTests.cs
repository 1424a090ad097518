using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using NUnit.Framework;
using WindowsInstaller;

namespace Tests
{
    [TestFixture]
    public class CustomActionsTests : ServiceOptsFixture
    {
        const string Messages = "ProductName=Arkiv|WrongPortRange_ErrorIntParsing=numbers|WrongPortRange_PortCount=range|WrongRaftParameters_ErrorHostnameParsing=host";

        /// <summary>Runs an action as Windows Installer would, with the properties "NAME=value|..."; error boxes are closed.</summary>
        static InstallSession run(string action, string properties, bool deferred = false)
        {
            var session = new InstallSession(properties, deferred);
            using (var closer = new Timer { Interval = 300 })
            {
                closer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Close());
                closer.Start();
                session["Result"] = session.Run("ZenteTix!ZenteTix." + action).ToString();
            }
            return session;
        }

        [Test]
        public void ValidPortRangeIsNormalisedIntoTheServiceProperties()
        {
            var session = run("CustomActions.ValidatePortRange", Messages + "|PORT_RANGE_START=020000|PORT_RANGE_COUNT=20");
            Assert.That(new[] { session["Result"], session["PORT_RANGE_VALID"], session["NGP_PORT_BASE"], session["NGP_PORT_SPAN"] },
                Is.EqualTo(new[] { "0", "1", "20000", "20" }));
        }

        [TestCase("65500", "100")]
        [TestCase("port", "100")]
        public void InvalidPortRangeFailsTheAction(string start, string count)
        {
            var session = run("CustomActions.ValidatePortRange", Messages + "|PORT_RANGE_START=" + start + "|PORT_RANGE_COUNT=" + count);
            Assert.That(new[] { session["Result"], session["PORT_RANGE_VALID"], session["NGP_PORT_BASE"] }, Is.EqualTo(new[] { "1603", "0", "" }));
        }

        [Test]
        public void RaftDatabaseHostMustBeAnAddress()
        {
            var session = run("CustomActions.ValidateRaftParameters", Messages + "|RAFT_CONFIG_POSTGRES_PORT=49998|RAFT_CONFIG_POSTGRES_HOSTANAME=localhost|RAFT_CONFIG_BACKUP_COMMON_PATH=/backup");
            Assert.That(new[] { session["Result"], session["RAFT_PARAMETERS_VALID"] }, Is.EqualTo(new[] { "1603", "0" }));
        }

        [Test]
        public void WithoutANodeNameTheComputerNameIsCheckedAndKept()
        {
            var session = run("CustomActions.SetNgpNodeName", "ComputerName=WS_01");
            Assert.That(new[] { session["Result"], session["IS_NGP_NODE_NAME_VALID"], session["NGP_NODE_NAME"] }, Is.EqualTo(new[] { "1603", "0", "WS_01" }));
        }

        [Test]
        public void ServerLogLevelAndOptionsOutliveTheUpgrade()
        {
            RegistryHelper.SetNGPNTServiceOpts("--ngp-port-base=20000 --debug-level=DEBUG --ngp-node-name=node-1");
            Assert.That(run("CustomActions.SaveServerDebugLevel", "")["Result"], Is.EqualTo("0"));
            RegistryHelper.SetNGPNTServiceOpts("");
            Assert.That(run("CustomActions.GetServerDebugLevel", "NGP_DEFAULT_DEBUG_LEVEL=INFO")["NGP_DEFAULT_DEBUG_LEVEL"], Is.EqualTo("DEBUG"));
            Assert.That(RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("ServerDebugLevel").IsExist(), Is.False);

            RegistryHelper.SetNGPNTServiceOpts("--ngp-port-base=20000 --debug-level=DEBUG --ngp-node-name=node-1");
            var session = run("CustomActions.ReadSavedServerParamsFromRegistry", "PORT_RANGE_START=49999|NGP_NODE_NAME=pc");
            Assert.That(new[] { session["PORT_RANGE_START"], session["NGP_PORT_BASE"], session["NGP_NODE_NAME"] }, Is.EqualTo(new[] { "20000", "20000", "node-1" }));
        }

        [Test]
        public void AnUnknownSavedLogLevelIsDroppedForTheDefault()
        {
            RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("ClientDebugLevel").SetData("verbose");
            Assert.That(run("CustomActions.GetClientDebugLevel", "CLIENT_DEFAULT_DEBUG_LEVEL=INFO")["CLIENT_DEFAULT_DEBUG_LEVEL"], Is.EqualTo("INFO"));
            Assert.That(RegistryHelper.INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("ClientDebugLevel").IsExist(), Is.False);
        }

        [Test]
        public void ClearConfigEmptiesTheConfigurationButKeepsTheLicenceKey()
        {
            var dir = Programs.TempDir();
            foreach (var file in new[] { "Config.local/a", "Config.shared/b", "Tickets/license.key", "Tickets/t1.ticket" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, file)));
                File.WriteAllText(Path.Combine(dir, file), "x");
            }
            Assert.That(run("ConfigCustomActions.ClearConfig", "CONFIG_PATH=" + dir, deferred: true)["Result"], Is.EqualTo("0"));
            Assert.That(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(Path.GetFileName), Is.EqualTo(new[] { "license.key" }));
            Assert.That(Directory.Exists(Path.Combine(dir, "Config.local")) && Directory.Exists(Path.Combine(dir, "Config.shared")), Is.True);
            Directory.Delete(dir, true);
        }

        [Test]
        public void KeepingTheDomainNeedsNoDomainTool()
        {
            var session = run("DomainCustomActions.GenerateDomainId", "DOMAIN_NAME_TYPE=TheSameDomain");
            Assert.That(session["NGP_DOMAIN_NAME"], Is.EqualTo("__KEEP__"));
            Assert.That(run("CustomActions.SetDomainName", "NGP_DOMAIN_NAME=__KEEP__|NGP_FILE_NAME=no-such-tool", deferred: true)["Result"], Is.EqualTo("0"));
        }
    }
}
