using DRAREREX.Application.LogRotateService;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class LogRotateServiceTests : ServiceOptsFixture
    {
        [Test]
        public void TheServiceDoesNotStartWithoutServiceOptions()
        {
            RegistryHelper.SetNGPNTServiceOpts("");
            var service = new LogRotateService();
            Assert.That(() => Programs.Call(service, "OnStart", (object)new string[0]),
                Throws.InnerException.Message.Contains("'NTServiceOpts'"));
        }

        [Test]
        public void TheLevelIsReadAndSetInTheDebugLevelOption()
        {
            RegistryHelper.SetNGPNTServiceOpts("--ngp-port-base=7000 --debug-level=debug --ngp-node-name=n1");
            var configurator = new InfraRegistryLogConfigurator();
            Assert.That(configurator.ReadLogLevel(), Is.EqualTo(ELogLevel.DEBUG));

            configurator.SetLogLevel(ELogLevel.ERROR);
            Assert.That(RegistryHelper.GetNGPNTServiceOpts(), Is.EqualTo("--ngp-port-base=7000 --debug-level=ERROR --ngp-node-name=n1"));
        }

        [Test]
        public void OptionsWithoutALevelReadAsInfoAndStayAsTheyAre()
        {
            RegistryHelper.SetNGPNTServiceOpts("--ngp-port-base=7000");
            var configurator = new InfraRegistryLogConfigurator();
            Assert.That(configurator.ReadLogLevel(), Is.EqualTo(ELogLevel.INFO));

            configurator.SetLogLevel(ELogLevel.ERROR);
            Assert.That(RegistryHelper.GetNGPNTServiceOpts(), Is.EqualTo("--ngp-port-base=7000"));
        }
    }
}
