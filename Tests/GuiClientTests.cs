using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using ConfiguratorInterface;
using NUnit.Framework;

namespace GuiClient.Tests
{
    [TestFixture]
    public class GuiClientTests
    {
        // Writes a plug-in DLL with one class per entry, each marked [ConfiguratorFactory]: in the
        // named form (ObjectTypeName = entry), or, for "ctor:X", with X as the constructor argument.
        private static void writePlugin(string dir, string name, params string[] factories)
        {
            var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, dir);
            var module = asm.DefineDynamicModule(name, name + ".dll");
            var attr = typeof(ConfiguratorFactoryAttribute);
            for (int i = 0; i < factories.Length; i++)
            {
                var type = module.DefineType(name + ".Factory" + i, TypeAttributes.Public);
                type.SetCustomAttribute(factories[i].StartsWith("ctor:")
                    ? new CustomAttributeBuilder(attr.GetConstructor(new[] { typeof(string) }), new object[] { factories[i].Substring(5) })
                    : new CustomAttributeBuilder(attr.GetConstructor(Type.EmptyTypes), new object[0],
                        new[] { attr.GetProperty("ObjectTypeName") }, new object[] { factories[i] }));
                type.CreateType();
            }
            asm.Save(name + ".dll");
        }

        [Test]
        public void LoaderReadsOnlyNamedTypeNamesAndKeepsTheFirstOfARepeatedOne()
        {
            string dir = Path.Combine(Path.GetTempPath(), "plugins" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            writePlugin(dir, "PlugA", "LAYOUT", "ctor:RelayControl");
            writePlugin(dir, "PlugB", "Twice", "Twice", "AfterTwice");

            var loader = new UserObjectAssemblyManager(new[] { dir });

            Assert.AreEqual("PlugA.Factory0", loader.LookupConfigurator("LAYOUT").FullName);
            Assert.IsNull(loader.LookupConfigurator("RelayControl"));
            Assert.AreEqual("PlugB.Factory0", loader.LookupConfigurator("Twice").FullName);
            Assert.AreEqual("PlugB.Factory2", loader.LookupConfigurator("AfterTwice").FullName);
            Assert.IsNull(loader.LookupUiObject("LAYOUT"));
        }

        [Test]
        public void LoaderScansThePathsAfterOneThatIsMissing()
        {
            string dir = Path.Combine(Path.GetTempPath(), "plugins" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            writePlugin(dir, "PlugC", "AfterMissing");

            var loader = new UserObjectAssemblyManager(new[] { Path.Combine(dir, "missing"), dir });

            Assert.AreEqual("PlugC.Factory0", loader.LookupConfigurator("AfterMissing").FullName);
        }

        [Offer(Name = "TestTag", InterfaceRepositoryId = "IDL:Tests/TestTag:1.0")]
        public class TestTag : ServiceOffer { }

        [Test]
        public void ATagIsReadAndRemovedAtItsOwnAccessPointOnly()
        {
            var manager = ConsolePluginsTests.Connect();
            string name = "hosts/" + Environment.MachineName.ToUpperInvariant() + "/VideoMonitor.2";
            Assert.IsNotNull(manager.CreateNewConfiguration(name, null, garvito.ru.InfraServer.StartupType.MANUAL, "", ""));
            foreach (string point in new[] { "SourceEndpoint.video:1", "SourceEndpoint.video:10" })
                manager.SetTag(name + "/" + point, new TestTag { id = point });

            manager.RemoveTag<TestTag>(name + "/SourceEndpoint.video:10");

            Assert.That(manager.GetTags<TestTag>(name + "/SourceEndpoint.video:1").Select(t => t.id).ToArray(), Is.EqualTo(new[] { "SourceEndpoint.video:1" }));
            Assert.That(manager.GetTags<TestTag>(name + "/SourceEndpoint.video:10"), Is.Empty);
        }
    }
}
