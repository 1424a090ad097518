using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using NUnit.Framework;

namespace Tests
{
    /// <summary>Gives the host service's options (NTServiceOpts) back as they were after each test.</summary>
    public abstract class ServiceOptsFixture
    {
        string _saved;

        [SetUp]
        public void SaveServiceOpts() { _saved = RegistryHelper.GetNGPNTServiceOpts(); }

        [TearDown]
        public void RestoreServiceOpts() { RegistryHelper.SetNGPNTServiceOpts(_saved); }
    }

    [TestFixture]
    public class NTServiceOptsTests : ServiceOptsFixture
    {
        [Test]
        public void EditedOptionsMergeOverTheStoredOnes()
        {
            RegistryHelper.SetNGPNTServiceOpts("--ngp-port-base=7000 --debug-level=DEBUG --ngp-alt-addr=node1");
            using (var form = new DRAREREX.Application.NTServiceOpts.Form1())
            {
                Assert.That(Programs.Field<NumericUpDown>(form, "_ngpPportBase").Value, Is.EqualTo(7000));
                Assert.That(Programs.Field<TextBox>(form, "_ngpAltAddr").Text, Is.EqualTo("node1"));

                Programs.Field<TextBox>(form, "_ngpIfaceWhitelist").Text = "eth0";
                Programs.Field<TextBox>(form, "_ngpAltAddr").Text = "";
                Assert.That(Programs.Call(form, "getResultReestrString"),
                    Is.EqualTo("--ngp-port-base=7000 --debug-level=DEBUG --ngp-port-span=30 --ngp-iface-whitelist=eth0"));
            }
        }
    }
}
