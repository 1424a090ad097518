/*
 * Tests a Domain built from the shared test utilities. One test checks that a display name
 * round-trips. The other checks that a shared-config change made through the domain can be read
 * back both from the domain and from a separate SharedConfigHelper. GetDomain returns null when
 * the test root or admin helper is missing, and each test then returns without asserting.
 */
using NUnit.Framework;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;


namespace api.Tests
{
    [TestFixture]
    public class TestDomain
    {
        private Domain GetDomain()
        {
            if (Testing.Utils.Root == null || Testing.Utils.AdminHelper == null)
                return null;

            return new Domain(Testing.Utils.AdminHelper, Testing.Utils.Domain, (Root)Testing.Utils.Root);
        }

        [Test]
        public void TestFriendlyName()
        {
            Domain domain = GetDomain();
            if (domain == null)
                return;
            // The name uses non-ASCII characters, which checks that the setter and getter keep
            // them unchanged.
            string DP_NAME = "Ãèïïîïîòîìîìîíñòðîñåñêâèïïåäàëåîôîáèÿ";
            domain.DisplayName = DP_NAME;
            Assert.AreEqual(domain.DisplayName, DP_NAME);
        }

        [Test]
        public void TestDomainCommonConfig()
        {
            Domain domain = GetDomain();
            if (domain == null)
                return;
            SharedConfigHelper configHelper = new SharedConfigHelper(new CommonNotification.ActiveConsumerFactory(Testing.Utils.AdminHelper.ConfigContainer), Testing.Utils.AdminHelper);
            string cfg = "fooBar";
            ISharedConfig preConfig;
            // Reads the current config first, so only AlertProcessingMode differs when it is
            // written back.
            domain.GetSharedConfig(out preConfig);    // just pre configuration
            preConfig.NvrLogic.AlertProcessingMode = cfg;
            domain.SetSharedConfig(preConfig);
            ISharedConfig postConfig;
            domain.GetSharedConfig(out postConfig);
            Assert.IsTrue(postConfig.NvrLogic.AlertProcessingMode == cfg);

            SharedConfig hostConfig;
            // Reading through the helper, which is built on the config container, confirms the
            // value is visible by a second path.
            configHelper.GetConfig(out hostConfig);
            Assert.IsTrue(hostConfig.NvrLogic.AlertProcessingMode == cfg);
            
            // Writes a default SharedConfig back so that later tests do not start with the changed
            // processing mode.
            configHelper.SetConfig(new SharedConfig());
        }
    }
}
