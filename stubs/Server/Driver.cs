// Stand-in for the vendor's IP device driver on the node, which on the creation of a device object adds the
// parts its device description holds. One driver here, "Virtual", whose device has one video channel: the
// channel as a child unit in the device's values (collection VideoChannels, key = channel id 0, the device's
// name) and its video source offer (<device>/SourceEndpoint.video:0:0), from which 044 builds the camera;
// and one relay output: relay 0 of I/O device 0 (collection IoDevices, its collection Relays) and its state
// control offer (<device>/StateControl.relay0:0, events on <device>/EventSupplier), served as StateControls.cs says.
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
        /// <summary>A new device object of the driver with its channel added; any other packet (or a device restored with its channel) as it is.</summary>
        public static SConfigPacket AddParts(SConfigPacket p, string name)
        {
            if (p.ServiceName.Last().id != "DeviceIpint" || p.Main.Data == null || p.Main.Data.Length == 0)
                return p;
            XElement unit = XDocument.Load(new MemoryStream(p.Main.Data)).Root;
            if ((string)unit.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == "DriverName") != "Virtual"
                || unit.Elements("item").Any(i => (string)i.Attribute("collection") == "VideoChannels"))
                return p;
            unit.Add(new XElement("item", new XAttribute("collection", "VideoChannels"), new XAttribute("key", "0"),
                new XAttribute("name", p.Meta.FriendlyName.LongForm ?? ""),
                new XElement("unit", new XElement("value", new XAttribute("name", "ChannelId"), "0"))));
            unit.Add(new XElement("item", new XAttribute("collection", "IoDevices"), new XAttribute("key", "0"), new XAttribute("name", ""),
                new XElement("unit", new XElement("item", new XAttribute("collection", "Relays"), new XAttribute("key", "0"), new XAttribute("name", ""),
                    new XElement("unit", new XElement("value", new XAttribute("name", "IoDeviceId"), "0"))))));
            p.Main.Data = Encoding.UTF8.GetBytes(unit.ToString());
            string source = name + "/SourceEndpoint.video:0:0";
            p.Offers = (p.Offers ?? new SOffer[0]).Concat(new[] { new SOffer("VideoSource", "", new[] {
                new _Property("access_point", new omg.org.CORBA.Any(source)), new _Property("origin", new omg.org.CORBA.Any(source)) }),
                ConfiguratorInterface.OfferBase.ConvertToOffer(new Offers.RelayStateControl("relay0:0", false, name + "/EventSupplier")
                    { friendly_name = ConfiguratorInterface.OfferBase.DEFAULT_FRIENDLY_NAME }, ObjectName.Parse(name)) }).ToArray();
            p.Mask |= CONF_OFFERS.ConstVal;
            return p;
        }
    }
}
