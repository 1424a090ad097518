/*
 * Checks that removing the local machine's host from the domain leaves the root with no domain,
 * and that the same domain can then be proclaimed again. The test returns without asserting when
 * no test root exists.
 */
using NUnit.Framework;
using System;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Component;
using System.Collections.Generic;

namespace api.Tests
{
    [TestFixture]
    public class TestHostOpers
    {
        [Test]
        public void TestHostRemoving()
        {
            IRoot root = Testing.Utils.Root;
            if (root == null)
                return;
            // The host is looked up by the upper-cased machine name.
            string hostname = Environment.MachineName.ToUpper();
            if (root.Domain == null)
                root.Proclaim("DOMAIN_LKDKLSHDFJDHSF");
            Assert.IsNotNull(root.Domain);
            Assert.IsTrue(root.Domain.Hosts.Exists(hostname));
            root.Domain.Hosts.Remove(hostname);
            Assert.IsNull(root.Domain);
            Assert.IsNotNull(root.Proclaim("DOMAIN_LKDKLSHDFJDHSF"));
        }
    }
}
