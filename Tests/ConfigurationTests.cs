// The configuration object model: a unit's values go into a configuration packet and come back from it;
// settings reach a unit's values by name.
using System.ComponentModel;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using garvito.ru.InfraServer._New;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class ConfigurationTests
    {
        class CameraUnit : BaseUnit
        {
            public CameraUnit() : base("hosts/NODE/DeviceIpint.1/SourceEndpoint.video:0:0") { }
            public int Fps { get { return GetValue("Fps", 25); } set { SetValue("Fps", value); } }
            public string Login { get { return GetValue("Login", ""); } set { SetValue("Login", value); } }
        }

        [Test]
        public void UnitSavedToAPacketLoadsBackEqual()
        {
            var unit = new CameraUnit { Fps = 12, Login = "admin & co", DisplayName = "Gate" };
            SConfigPacket packet = unit.SaveTo(default(SConfigPacket));

            var read = new CameraUnit();
            read.LoadFrom(packet);
            Assert.AreEqual(12, read.Fps);
            Assert.AreEqual("admin & co", read.Login);
            Assert.AreEqual("Gate", read.DisplayName);
            Assert.IsFalse(read.IsDirty);
            Assert.AreEqual("DeviceIpint", garvito.ngp.Common.ObjectName.Parse(packet.ServiceName).ObjectType);
        }

        [Test]
        public void SettingsWriteAUnitByNameAndKeepReadOnlyOnes()
        {
            var unit = new CameraUnit();
            var settings = new Settings(new IUnit[] { unit }, new[] { "Login" });
            ISettingsProperty fps = settings.SettingsDescriptor.Properties["Fps"];
            settings.PropertiesValue[fps].Value = 7;

            Assert.AreEqual(7, unit.Fps);
            Assert.IsTrue(unit.IsDirty);
            Assert.IsTrue(settings.IsPersistent);
            Assert.IsFalse(settings.SettingsDescriptor.Properties.ContainsKey("Id"));
            var login = settings.PropertiesValue[settings.SettingsDescriptor.Properties["Login"]];
            Assert.Throws<System.InvalidOperationException>(() => login.Value = "x");
        }
    }
}
