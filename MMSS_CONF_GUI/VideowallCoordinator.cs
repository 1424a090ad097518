/*
 * Declares a Coordinator service offer whose event_supplier property is built from a uid.
 */
using System.Xml.Serialization;
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
    [Offer("IDL:garvito.ru/Videowall/Coordinator:1.0", InterfaceName = "Coordinator")]
    public class VideowallCoordinator : ServiceOffer
    {
        [Property(true)]
        public string event_supplier;

        public VideowallCoordinator(string uid)
            : base("")
        {
            // For example, uid "a1" gives "a1/EventSupplier".
            event_supplier = uid + "/EventSupplier";
        }
    }
}
