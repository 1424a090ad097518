/*
 * NUnit tests for claiming a domain name through a Root that is built for localhost on the base
 * port, with two empty strings as its last arguments. Every test first calls MakeFree to release
 * any domain the Root holds. It then checks that Proclaim gives back a domain and that Root.Domain
 * follows the claim. MakeFree does the release through the host agent.
 */
using System;
using NUnit.Framework;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using Domain = garvito.ru.InfraServer.Domain;

namespace api.Tests
{
    [TestFixture]
    public class TestRoot
    {
        private string NEW_ID = "Domain_ahgyndbfgth";
        private string NEW_ID_2 = "Domain_ahgyndbfgth_2";
        /// <summary>
        /// One Root instance is shared by all tests in the fixture, so each test calls MakeFree
        /// before it expects Domain to be null.
        /// </summary>
        private Root _root = new Root("LOCALHOST", (int)Utils.NgpPortBase, "", "");
        [Test]
        public void test0()
        {
            MakeFree();
            Assert.IsNotNull(_root);
            IDomain domain = null;
            Assert.IsNull(_root.Domain);
            Assert.IsNull(_root.Proclaim(string.Empty));      // невозможно
            Assert.IsNotNull(domain = _root.Proclaim(NEW_ID));
            Assert.AreEqual(domain.Name, NEW_ID);
            // While a claim is held, a second Proclaim of the same name returns null instead of a
            // domain.
            Assert.IsNull(_root.Proclaim(NEW_ID));             // хост уже заявлен
            Assert.IsNotNull(domain = _root.Domain);
            Assert.AreEqual(domain.Name, NEW_ID);
        }

        [Test]
        public void test1()
        {
            Assert.IsNotNull(_root);
            MakeFree();
            Assert.IsNull(_root.Domain);
            Assert.IsNotNull(_root.Proclaim(NEW_ID));
        }

        [Test]
        public void test2()
        {
            Assert.IsNotNull(_root);
            MakeFree();
            Assert.IsNotNull(_root.Proclaim(NEW_ID));
            bool onDomainChanged = false;
            _root.OnSponsorHostDomainChanged += delegate(string host)
                {
                    Assert.IsNotEmpty(host);
                    onDomainChanged = true;
                };
            MakeFree();
            // The test polls at most ten times, once a second, and stops early when the handler
            // sets the flag, because the change notice can arrive after MakeFree has returned.
            for (int i = 10; i > 0 && !onDomainChanged; i--)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
            Assert.IsTrue(onDomainChanged);
            Assert.IsNotNull(_root.Proclaim(NEW_ID));
        }

        [Test]
        public void test3()
        {
            Assert.IsNotNull(_root);
            MakeFree();
            Assert.IsNull(_root.Domain);
            Assert.IsNotNull(_root.Proclaim(NEW_ID));
            MakeFree();
            // After a release, claiming a different name replaces the domain that Root.Domain
            // reports.
            Assert.IsNotNull(_root.Proclaim(NEW_ID_2));
            Assert.AreEqual(_root.Domain.Name, NEW_ID_2);
        }

        /// <summary>
        /// The agent's domain gets a removing ticket built from the current domain name. Nothing
        /// happens when Root holds no domain or the agent returns none. Any exception fails the
        /// test with its message.
        /// </summary>
        private void MakeFree()
        {
            Assert.IsNotNull(_root);
            IDomain domain = _root.Domain;
            if (domain != null)
                Testing.Utils.HostAgent.ExecuteMethod(
                    delegate(HostAgent ha)
                    {
                        Domain d = ha.GetDomain();
                        if (d != null)
                            d.DistributeTickets(new [] {Testing.Utils.CreateRemovingTicket(domain.Name)});
                    },
                    delegate(Exception e) { Assert.Fail(e.Message); }
                    );
        }
    }
}
