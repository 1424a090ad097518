// Stand-in for the objects every node of the vendor's server has from its installation, which the clients
// find by their offers or names: the heat map builder (offer "HeatMapBuilder"), the VMDA database (offer "VMDA_DB",
// its garvito.ru.vmda Database served at its access point) and the web server (HttpServer.0, its settings a boost
// archive); and the offer of an audio notifier's file player (one that plays to a sink) as it is committed. The database keeps no analytics
// data here: a clean-up of a source of its one scheme finds nothing in use and succeeds; another scheme is refused.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using garvito.ru.InfraServer._New;
using garvito.ru.vmda;
using omg.org.CosNaming;
using omg.org.CosTrading;

namespace NgpServerStub
{
    public static class NodeObjects
    {
        public const string VmdaSchema = "vmda_schema";

        /// <summary>Creates the node's installed objects in its local repository.</summary>
        public static void Seed(Node node)
        {
            var packets = new[] {
                Packet(node, "HeatMapBuilder", "HeatMapBuilder"),
                Packet(node, "VMDA_DB", "Database"),
                WebServer(),
            };
            node.LocalConfig.Commit(new SChangeSet(packets, new SConfigPacket[0], new SConfigPacket[0]), "installation");
        }

        /// <summary>
        /// A file player of an audio notifier, as its packet is committed: the node's player application offers
        /// its state control ("AudioNotifierStateControl", &lt;player&gt;/StateControl, off at first, its events on
        /// &lt;player&gt;/EventSupplier) linked to the sink it plays to.
        /// </summary>
        public static SConfigPacket PlayerOffers(SConfigPacket p, string name)
        {
            if (p.ServiceName.Last().id != "AVIFilePlayer" || p.Main.Data == null || p.Main.Data.Length == 0)
                return p;
            var sink = (string)XDocument.Load(new MemoryStream(p.Main.Data)).Root.Elements("value")
                .FirstOrDefault(v => (string)v.Attribute("name") == "Sink") ?? "";
            if (sink == "")
                return p;
            p.Offers = new[] { new SOffer("AudioNotifierStateControl", "", new[] {
                new _Property("access_point", new omg.org.CORBA.Any(name + "/StateControl")),
                new _Property("linked_component", new omg.org.CORBA.Any(sink)),
                new _Property("defaultState", new omg.org.CORBA.Any(false)),
                new _Property("connector", new omg.org.CORBA.Any(name + "/EventSupplier")) }) };
            p.Mask |= CONF_OFFERS.ConstVal;
            return p;
        }

        /// <summary>Where the node's VMDA database is reached (its offer's access point, without the node's prefix).</summary>
        public static string VmdaDatabaseName { get { return "VMDA_DB.0/Database"; } }

        /// <summary>The node's web server, with its settings as the server reads them (a boost archive).</summary>
        private static SConfigPacket WebServer()
        {
            SConfigPacket p = Idl.Fill(new SConfigPacket { ServiceName = new[] { new NameComponent("HttpServer", "0") } });
            p.Main = new SMainConfig("text/xml", "utf-8", Encoding.UTF8.GetBytes(
                "<boost_serialization signature=\"serialization::archive\" version=\"14\"><port>8080</port><prefix>/</prefix>" +
                "<streams_limit>16</streams_limit><max_seconds_delay>10</max_seconds_delay><user></user><password></password>" +
                "<group>00000000-0000-0000-0000-000000000000</group></boost_serialization>"));
            p.Meta.StartupType = EStartupType.START_AUTO;
            p.Mask = CONF_MAIN.ConstVal | CONF_META.ConstVal;
            return p;
        }

        private static SConfigPacket Packet(Node node, string type, string endpoint)
        {
            string accessPoint = string.Format("hosts/{0}/{1}.0/{2}", node.Name, type, endpoint);
            SConfigPacket p = Idl.Fill(new SConfigPacket { ServiceName = new[] { new NameComponent(type, "0") } });
            p.Main = new SMainConfig("text/xml", "utf-8", Encoding.UTF8.GetBytes("<unit />"));
            p.Offers = new[] { new SOffer(type, "", new[] { new _Property("access_point", new omg.org.CORBA.Any(accessPoint)) }) };
            p.Mask = CONF_MAIN.ConstVal | CONF_META.ConstVal | CONF_OFFERS.ConstVal;
            return p;
        }
    }

    public class VmdaDatabaseServant : Servant, Database
    {
        public void EnumerateSchemes(string language, out string[] schemaIds, out string[] schemaNames)
        {
            schemaIds = new[] { NodeObjects.VmdaSchema };
            schemaNames = new[] { NodeObjects.VmdaSchema };
        }

        public bool Cleanup(string source, string schemaId)
        {
            if (schemaId != NodeObjects.VmdaSchema)
                throw new InvalidQuery();
            return true;
        }
    }
}
