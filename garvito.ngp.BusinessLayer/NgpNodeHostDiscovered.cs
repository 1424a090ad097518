/*
 * Settable record of a discovered node: its id and two endpoint strings.
 */
namespace garvito.ngp.BusinessLayer
{
    public class NgpNodeHostDiscovered
    {
        public string NodeId { get; set; }
        public string Endpoints { get; set; }
        public string NativeBLEndpoints { get; set; }
    }
}
