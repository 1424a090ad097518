// The typed configuration units: the registry makes a unit by its type name, the unit (with its child units)
// goes into a configuration packet and comes back (with the lists and presets kept in its values); an unknown type name is an invalid configuration.
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class UnitsTests
    {
        [Test]
        public void UnitMadeByTypeNameSavedToAPacketLoadsBack()
        {
            var registry = RepositoryManager.Get().UnitTypeRegistry;
            var unit = (DeviceUnit)registry.CreateUnit("hosts/NODE/DeviceIpint.3/SourceEndpoint.video:0:0", null, true);
            Assert.AreEqual("DeviceIpint", NgpApplicationUnit.GetNgpType<DeviceUnit>());
            unit.IPAddress = "127.0.0.1";
            unit.IPPort = 8080;
            var channel = new VideoChannelUnit("0", unit) { ChannelId = 2 };
            unit.VideoChannels.Add("0", channel);
            channel.Detectors.Add("d1", new DeviceDetectorUnit("d1", "MotionDetection"));

            var read = (DeviceUnit)registry.CreateUnit(unit.Id, null, true);
            read.LoadFrom(unit.SaveTo(default(garvito.ru.InfraServer._New.SConfigPacket)));
            Assert.AreEqual("127.0.0.1", read.IPAddress);
            Assert.AreEqual(8080, read.IPPort);
            Assert.AreEqual(2, read.VideoChannels.Find("0").ChannelId);
            Assert.AreEqual("MotionDetection", read.VideoChannels.Single().Detectors.Find("d1").DetectorTypeName);
            Assert.AreSame(read, read.VideoChannels.Single().NgpApplication);
        }

        [Test]
        public void LinksMembershipsAndPresetsComeBackFromThePacket()
        {
            var unit = new DeviceUnit("hosts/NODE/DeviceIpint.4/EventSupplier", null, true);
            Assert.IsTrue(unit.AddLink("cam", "ray"));
            Assert.IsFalse(unit.AddLink("cam", "ray"));
            unit.AddMembership(System.Guid.Empty, "cam");
            var telemetry = new TelemetryUnit("t0");
            unit.Telemetries.Add("t0", telemetry);
            telemetry.Presets.Add(3, new DeviceConfiguration.PresetInfo { label = "gate", absolutePan = 10 });

            var read = new DeviceUnit(unit.Id, null, true);
            read.LoadFrom(unit.SaveTo(default(garvito.ru.InfraServer._New.SConfigPacket)));
            Assert.IsTrue(read.DeleteLink("cam", "ray"));
            Assert.AreEqual(new[] { System.Guid.Empty.ToString() }, read.RemoveAllMemberships("cam"));
            Assert.AreEqual(10, read.Telemetries.Find("t0").Presets[3].absolutePan);
            Assert.IsTrue(read.IsDirty);
        }

        [Test]
        public void ChannelUsesNameItsStreamingsAndEnumerationStopsOnBreak()
        {
            var unit = new DeviceUnit("hosts/NODE/DeviceIpint.5/EventSupplier", null, true);
            var channel = new VideoChannelUnit("0", unit);
            unit.VideoChannels.Add("0", channel);
            channel.VideoStreamings.Add("main", new VideoStreaming("main") { StreamId = 7 });
            channel.VideoStreamings.Add("sub", new VideoStreaming("sub") { StreamId = 8 });
            channel.RegistrationStreamingName = "main";
            channel.RepresentationStreamingName = "sub";
            channel.RepresentationStreamingEnabled = false;

            var read = new DeviceUnit(unit.Id, null, true);
            read.LoadFrom(unit.SaveTo(default(garvito.ru.InfraServer._New.SConfigPacket)));
            var readChannel = read.VideoChannels.Single();
            Assert.IsTrue(readChannel.IsMultyStreamAvailable);
            Assert.AreEqual(8, readChannel.GetVideoStreaming(readChannel.RepresentationStreamingName).StreamId);
            Assert.IsNull(readChannel.HighResAuxRawStreamingExpanded);
            var seen = new System.Collections.Generic.List<string>();
            readChannel.EnumerateVideoStreamings((type, info) =>
            {
                seen.Add(type + ":" + info.Stream.StreamId + ":" + info.Enabled);
                return VideoChannelUnit.VideoStreamingEnumerationResult.Break;
            });
            Assert.AreEqual(new[] { "Registration:7:True" }, seen);
        }

        [Test]
        public void ResetToDefaultPropertiesKeepsWhatReachesTheDevice()
        {
            var unit = new DeviceUnit("hosts/NODE/DeviceIpint.6/EventSupplier", null, true) { Vendor = "V", IPAddress = "127.0.0.1" };
            unit.BlockingConfiguration = true;
            unit.ResetToDefaultProperties();
            Assert.IsFalse(unit.BlockingConfiguration);
            Assert.AreEqual("V", unit.Vendor);
            Assert.AreEqual("127.0.0.1", unit.IPAddress);
        }

        [Test]
        public void ATypeChosenAmongASettingsChoicesSetsTheKind()
        {
            var type = new Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo.DetectorType("Tamper", 1)
            {
                Driver = new Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo.Driver("Drv", null)
            };
            var parameters = new Detector2FactoryParams(new[] { new DeviceDetectorFactory(type, null) }, 0);
            var settings = new Settings(parameters);
            var choices = (System.Collections.Generic.IList<Drarerex.Ngp.BusinessLayer.Configuration.UnitTypeWrapper>)settings.PropertiesValue[settings.Properties["DetectorTypes"]].Value;
            settings.PropertiesValue[settings.Properties["DetectorType"]].Value = choices.Single(c => c.Value.Id == "Tamper");
            Assert.AreEqual("Tamper", parameters.DetectorType.Id);
            Assert.AreEqual("Drv", parameters.DetectorType.Driver.Name);
        }

        [Test]
        public void UnknownTypeNameIsAnInvalidConfiguration()
        {
            var registry = RepositoryManager.Get().UnitTypeRegistry;
            Assert.Throws<InvalidConfigurationException>(() => registry.CreateUnit("hosts/NODE/NoSuchType.1/X", null, true));
            Assert.Throws<InvalidConfigurationException>(() => registry.GetTypeName(typeof(VideoChannelUnit)));
        }
    }
}
