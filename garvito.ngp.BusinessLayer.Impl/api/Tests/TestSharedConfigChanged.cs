/*
 * Checks that Domain raises SharedConfigChanged when the shared config is changed through a
 * separate SharedConfigHelper. SetUp builds both from the shared test utilities and leaves them
 * null when the root or admin helper is missing. TearDown disposes whichever exist and restores a
 * default config. The test changes one field, waits, and then checks that its handler ran with an
 * equal config.
 */
using System;
using System.Threading;
using NUnit.Framework;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;


namespace api.Tests
{
    [TestFixture]
    public class TestSharedConfigChanged
    {
        private Domain _domain;
        private SharedConfigHelper _configHelper;
        [SetUp]
        public void Init()
        {
            if (Testing.Utils.Root == null)
                return;
            if (Testing.Utils.AdminHelper == null)
                return;
            _domain = new Domain(Testing.Utils.AdminHelper, Testing.Utils.Domain, (Root)Testing.Utils.Root);
            _configHelper = new SharedConfigHelper(new CommonNotification.ActiveConsumerFactory(Testing.Utils.AdminHelper.ConfigContainer), Testing.Utils.AdminHelper);
        }
        [TearDown]
        public void Cleanup()
        {
            if (_domain != null)
                _domain.Dispose();
            if (_configHelper!=null)
            {
                // Restores defaults before disposing, so the changed MaxEventAge does not carry
                // over into other tests.
                _configHelper.SetConfig(new SharedConfig());
                _configHelper.Dispose();
            }
        }

        [Test]
        public void ChangeConfig()
        {
            if (_domain == null)
                return;
            SharedConfig changedConf = new SharedConfig();
            // Adds one hour to MaxEventAge so the new config differs from a default one.
            changedConf.NvrLogic.MaxEventAge = changedConf.NvrLogic.MaxEventAge.Add(TimeSpan.FromHours(1));
            bool called = false;
            SharedConfigChangedDelegate del = delegate(ISharedConfig newConfig) {
                // Compares using Equals, so the delivered config must carry the extra hour.
                Assert.IsTrue(changedConf.Equals(newConfig));
                called = true;
            };
            if (_configHelper == null)
                return;
            _domain.SharedConfigChanged += del;
            _configHelper.SetConfig(changedConf);
            // The test waits one second before checking the flag, so a delivery slower than that
            // fails the test.
            Thread.Sleep(TimeSpan.FromSeconds(1));
            Assert.IsTrue(called);
            // Unsubscribes the handler. This line is skipped if the assertion above fails, but
            // TearDown still disposes the domain.
            _domain.SharedConfigChanged -= del;
        }
    }
}
