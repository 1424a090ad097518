// Stand-in for the vendor's IP device driver on the node, which on the creation of a device object adds the
// parts its device description holds. One driver here, "Virtual", whose device has one video channel: the
// channel as a child unit in the device's values (collection VideoChannels, key = channel id 0, the device's
// name) and its video source offer (<device>/SourceEndpoint.video:0:0), from which 044 builds the camera, and the
// media source offer of its stream (which an archive binding records); the channel's one stream, which registration
// and live view take, the detector type its channel runs and the kind of device node it offers (049); and one relay
// output: relay 0 of I/O device 0 (collection IoDevices, its collection Relays) and its state control offer
// (<device>/StateControl.relay0:0, events on <device>/EventSupplier), served as StateControls.cs says.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using garvito.ru.InfraServer._New;
using garvito.ngp.Common;
using omg.org.CosTrading;

namespace NgpServerStub
{
    public static class VirtualDriver
    {
        /// <summary>
        /// A device object of the driver, as its packet is committed: a new one gets its parts (a device restored with
        /// its channel keeps what it has), and each time the offers of its device nodes ("DeviceNode",
        /// &lt;device&gt;/deviceNode.&lt;node key&gt;, a child's with its parent's access point) are made again from
        /// the nodes its values hold. Any other packet as it is.
        /// </summary>
        public static SConfigPacket Committed(SConfigPacket p, string name, bool created)
        {
            if (p.ServiceName.Last().id != "DeviceIpint" || p.Main.Data == null || p.Main.Data.Length == 0)
                return p;
            XElement unit = XDocument.Load(new MemoryStream(p.Main.Data)).Root;
            if ((string)unit.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == "DriverName") != "Virtual")
                return p;
            if (created && !unit.Elements("item").Any(i => (string)i.Attribute("collection") == "VideoChannels"))
                p = AddParts(p, unit, name);
            var offers = (p.Offers ?? new SOffer[0]).Where(o => o.Name != "DeviceNode").ToList();
            AddNodeOffers(offers, unit, "DeviceNodes", name, "");
            p.Offers = offers.ToArray();
            p.Mask |= CONF_OFFERS.ConstVal;
            return p;
        }

        /// <summary>The new device's channel, stream, detector and device node kinds, relay and their offers.</summary>
        private static SConfigPacket AddParts(SConfigPacket p, XElement unit, string name)
        {
            unit.Add(new XElement("item", new XAttribute("collection", "VideoChannels"), new XAttribute("key", "0"),
                new XAttribute("name", p.Meta.FriendlyName.LongForm ?? ""),
                new XElement("unit", new XElement("value", new XAttribute("name", "ChannelId"), "0"), VirtualChannelParts())));
            unit.Add(new XElement("value", new XAttribute("name", "SupportedDetectorTypes"), EmbeddedDetectorType));
            unit.Add(new XElement("value", new XAttribute("name", "SupportedDeviceNodeTypes"), DeviceNodeType));
            unit.Add(new XElement("item", new XAttribute("collection", "IoDevices"), new XAttribute("key", "0"), new XAttribute("name", ""),
                new XElement("unit", new XElement("item", new XAttribute("collection", "Relays"), new XAttribute("key", "0"), new XAttribute("name", ""),
                    new XElement("unit", new XElement("value", new XAttribute("name", "IoDeviceId"), "0"))))));
            p.Main.Data = Encoding.UTF8.GetBytes(unit.ToString());
            string source = name + "/SourceEndpoint.video:0:0";
            p.Offers = (p.Offers ?? new SOffer[0]).Concat(new[] { new SOffer("VideoSource", "", new[] {
                new _Property("access_point", new omg.org.CORBA.Any(source)), new _Property("origin", new omg.org.CORBA.Any(source)) }),
                ConfiguratorInterface.OfferBase.ConvertToOffer(new Offers.RelayStateControl("relay0:0", false, name + "/EventSupplier")
                    { friendly_name = ConfiguratorInterface.OfferBase.DEFAULT_FRIENDLY_NAME }, ObjectName.Parse(name)),
                new SOffer("MediaSource", "", new[] { new _Property("access_point", new omg.org.CORBA.Any(source)),
                new _Property("origin", new omg.org.CORBA.Any(source)), new _Property("mimetype", new omg.org.CORBA.Any("video/h264")) }) }).ToArray();
            return p;
        }

        private static void AddNodeOffers(System.Collections.Generic.List<SOffer> offers, XElement owner, string collection, string device, string parent)
        {
            foreach (var item in owner.Elements("item").Where(i => (string)i.Attribute("collection") == collection))
            {
                string accessPoint = device + "/deviceNode." + (string)item.Attribute("key");
                offers.Add(new SOffer("DeviceNode", "", new[] {
                    new _Property("access_point", new omg.org.CORBA.Any(accessPoint)),
                    new _Property("friendly_name", new omg.org.CORBA.Any((string)item.Attribute("name") ?? "")),
                    new _Property("parent_access_point", new omg.org.CORBA.Any(parent)) }));
                AddNodeOffers(offers, item.Element("unit"), "ChildNodes", device, accessPoint);
            }
        }

        /// <summary>The one detector type the device runs on its channel (049's create detector).</summary>
        public const string EmbeddedDetectorType = "MotionDetection";

        /// <summary>The one kind of sub-device the driver offers under the device (049's create devicenode).</summary>
        public const string DeviceNodeType = "Door";

        /// <summary>The channel's one stream "0", which both registration and live view take.</summary>
        private static object[] VirtualChannelParts()
        {
            return new object[] {
                new XElement("value", new XAttribute("name", "RegistrationStreamingName"), "0"),
                new XElement("value", new XAttribute("name", "RepresentationStreamingName"), "0"),
                new XElement("item", new XAttribute("collection", "VideoStreamings"), new XAttribute("key", "0"), new XAttribute("name", "0"),
                    new XElement("unit", new XElement("value", new XAttribute("name", "StreamId"), "0"))) };
        }
    }
}
