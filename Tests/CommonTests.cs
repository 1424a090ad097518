using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using NUnit.Framework;
using garvito.ngp.Common;
using garvito.ngp.Common.Config;
using garvito.ngp.Common.Serialization;
using garvito.ru.InfraServer;

namespace Tests
{
    /// <summary>045 garvito.ngp.Common: object names, Boost XML configs, stored events, the native root.</summary>
    [TestFixture]
    public class CommonTests
    {
        [TestCase("hosts/N/T.1/a/b", ENameType.NT_LOCAL_NAME, "", "N", "T", "1", "a/b")]
        [TestCase("domains/D/N/T.1", ENameType.NT_GLOBAL_NAME, "D", "N", "T", "1", "")]
        [TestCase("T.1/ap", ENameType.NT_INCOMPLETE, "", "", "T", "1", "ap")]
        [TestCase("Owner/T.1", ENameType.NT_SHARED, "", "Owner", "T", "1", "")]
        [TestCase("roles/R", ENameType.NT_ROLE_NAME, "", "R", "", "", "")]
        public void ParsesEachShapeAndRendersItBack(string text, ENameType type, string domain, string parent,
            string objectType, string id, string accessPoint)
        {
            var name = ObjectName.Parse(text);

            Assert.That(new object[] { name.NameType, name.Domain ?? "", name.ObjectParent, name.ObjectType, name.ObjectId, name.AccessPoint },
                Is.EqualTo(new object[] { type, domain, parent, objectType, id, accessPoint }));
            Assert.That(name.ToString(), Is.EqualTo(text));
        }

        [Test]
        public void AHostlessNameNeedsEveryComponent()
        {
            Assert.Throws<ObjectName.EInvalidName>(() => ObjectName.Parse("hosts/N"));
        }

        [Test]
        public void QualifyingMovesANameToItsNodeAndDomainAndBack()
        {
            var global = ObjectName.Parse("T.1/ap").Qualify("N", "D");

            Assert.That(global.ToString(), Is.EqualTo("domains/D/N/T.1/ap"));
            Assert.That(global.Unqualify("M", "D").ToString(), Is.EqualTo("hosts/N/T.1/ap"));
            Assert.That(ObjectName.UnqualifyHost("hosts/N/T.1/ap", "N"), Is.EqualTo("T.1/ap"));
        }

        public class SampleConfig : BoostConfig
        {
            public string name;
            public BoostVector<string> cameras = new BoostVector<string>();
            public BoostMap<string, int> ports = new BoostMap<string, int>();
        }

        [Test]
        public void BoostConfigRoundTripsInBoostArchiveForm()
        {
            var config = new SampleConfig { name = "lobby", cameras = new BoostVector<string>(new[] { "hosts/N/Cam.1", "hosts/N/Cam.2" }) };
            config.ports.Data.Add("http", 80);
            var stream = new MemoryStream();
            config.Serialize(stream);
            string xml = Encoding.UTF8.GetString(stream.ToArray());

            StringAssert.Contains("<!DOCTYPE boost_serialization>", xml);
            StringAssert.Contains("<boost_serialization signature=\"serialization::archive\" version=\"14\">", xml);
            StringAssert.Contains("<count>2</count>", xml);
            Assert.That(BoostConfig.DeserializeVersion(new MemoryStream(stream.ToArray())), Is.EqualTo("14"));

            var back = BoostConfig.Deserialize<SampleConfig>(new MemoryStream(stream.ToArray()));
            Assert.That(back.name, Is.EqualTo("lobby"));
            Assert.That(back.cameras.Data, Is.EqualTo(config.cameras.Data));
            Assert.That(back.ports.Data["http"], Is.EqualTo(80));
        }

        [Test]
        public void StoredEventComesBackAsItsIdlType()
        {
            var status = new SItemStatus("hosts/N/Cam.1", EStatus.S_Changed, "20240101T120000.000", "7");
            var stream = new MemoryStream();
            ObjectSerializer.Serialize(status, stream);
            stream.Position = 0;

            Assert.That(ObjectSerializer.Deserialize(stream), Is.EqualTo(status));
        }

        [Test]
        public void NativeRootContainerIsCreatedAndReleased()
        {
            var root = new CorbaRoot("iiop:1.2@localhost:20111", null, "OFF");
            Assert.That(root.Handle, Is.Not.EqualTo(IntPtr.Zero));
            root.Dispose();
            Assert.That(root.Handle, Is.EqualTo(IntPtr.Zero));

            Assert.Throws<ApplicationException>(() => new CorbaRoot(""));
        }

        [Test]
        public void AnEscapedPercentSignStaysBeforeASpecifierLetter()
        {
            Assert.That(new FriendlyNameFormatter { HostName = "N" }.Format("%%h %h"), Is.EqualTo("%h N"));
        }

        static IEnumerable<int> Numbers()
        {
            yield return 1;
        }

        [Test]
        public void AnIteratorSequencePassesTheEmptyCheck()
        {
            var numbers = Numbers();
            Assert.That(GuardBl.ArgumentNotNullOrEmpty(numbers, "numbers"), Is.SameAs(numbers));
        }

        [Test]
        public void AFailedAcquireRaisesNoAcquiredEvent()
        {
            var lazy = new garvito.ngp.Common.Lazy<string>(() => null);
            int raised = 0;
            lazy.Acquired += (s, e) => raised++;

            Assert.Throws<LazyNullException>(() => { var value = lazy.Value; });
            Assert.That(raised, Is.EqualTo(0));
        }

        [Test]
        public void AddRangeTellsEachItemOfASequence()
        {
            var list = new ObservableList<int>();
            var told = new ManualResetEvent(false);
            IList added = null;
            list.CollectionChanged += (s, e) => { added = e.NewItems; told.Set(); };

            list.AddRange(Enumerable.Range(1, 3).Where(i => i > 0));

            Assert.That(told.WaitOne(5000));
            Assert.That(added, Is.EqualTo(new[] { 1, 2, 3 }));
        }

        /// <summary>The type codes written to XML as EventTools writes them, and read back.</summary>
        static omg.org.CORBA.TypeCode[] ThroughXml(params omg.org.CORBA.TypeCode[] typeCodes)
        {
            var serializer = new XmlSerializer(typeof(TypeCodeContainer), new XmlRootAttribute("types"));
            var stream = new MemoryStream();
            serializer.Serialize(stream, new TypeCodeContainer(typeCodes));
            stream.Position = 0;
            return ((TypeCodeContainer)serializer.Deserialize(stream)).TypeCodes;
        }

        [Test]
        public void AnExceptionTypeWithoutMembersComesBackFromItsXml()
        {
            var orb = omg.org.CORBA.OrbServices.GetSingleton();
            var back = ThroughXml(orb.create_exception_tc("IDL:E:1.0", "E", new omg.org.CORBA.StructMember[0]));
            Assert.That(new object[] { back[0].kind(), back[0].id(), back[0].member_count() },
                Is.EqualTo(new object[] { omg.org.CORBA.TCKind.tk_except, "IDL:E:1.0", 0 }));
        }

        [Serializable]
        [Ch.Elca.Iiop.Idl.IdlStruct]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:Tests/TreeNode:1.0")]
        public struct TreeNode
        {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0L)]
            public TreeNode[] children;
        }

        [Test]
        public void ARecursiveStructTypeComesBackFromItsXml()
        {
            var orb = omg.org.CORBA.OrbServices.GetSingleton();
            var back = ThroughXml(orb.create_tc_for_type(typeof(TreeNode)));
            var inner = back[0].member_type(0).content_type();
            Assert.That(new object[] { inner.kind(), inner.id(), back[0].equal(orb.create_tc_for_type(typeof(TreeNode))) },
                Is.EqualTo(new object[] { omg.org.CORBA.TCKind.tk_struct, "IDL:Tests/TreeNode:1.0", true }));
        }

        [Test]
        public void AnInvalidPortBaseFallsBackToTheDefault()
        {
            string saved = Environment.GetEnvironmentVariable("NGP_PORT_BASE");
            Environment.SetEnvironmentVariable("NGP_PORT_BASE", "auto");
            try
            {
                Assert.That(Utils.NgpPortBase, Is.EqualTo(Utils.DEFAULT_NGP_PORT_BASE));
            }
            finally
            {
                Environment.SetEnvironmentVariable("NGP_PORT_BASE", saved);
            }
        }
    }
}
