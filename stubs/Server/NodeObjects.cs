// Stand-in for the objects every node of the vendor's server has from its installation, which the clients
// find by their offers: the heat map builder (offer "HeatMapBuilder") and the VMDA database (offer "VMDA_DB",
// its garvito.ru.vmda Database served at its access point). The database keeps no analytics data here: a
// clean-up of a source of its one scheme finds nothing in use and succeeds; another scheme is refused.
using System.Linq;
using System.Text;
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
            };
            node.LocalConfig.Commit(new SChangeSet(packets, new SConfigPacket[0], new SConfigPacket[0]), "installation");
        }

        /// <summary>Where the node's VMDA database is reached (its offer's access point, without the node's prefix).</summary>
        public static string VmdaDatabaseName { get { return "VMDA_DB.0/Database"; } }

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
