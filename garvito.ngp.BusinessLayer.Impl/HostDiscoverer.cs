/*
 * Discovers nodes through one node detector held for the object's life and returns them keyed by
 * node name, either as plain endpoint strings or as descriptors that also carry native
 * business-layer endpoints. Dispose releases the detector.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GuiClient;

    public class HostDiscoverer : IHostDiscoverer
    {
        readonly NodeDetector _nodeDetector = new NodeDetector(null);

        public IDictionary<string, string> DiscoverHosts(TimeSpan delay)
        {
            // ToDictionary throws if two nodes report the same name.
            return _nodeDetector.GetNodes(delay).Values.ToDictionary(node => node.Name, node => node.Endpoints);
        }
        public IDictionary<string,NgpNodeHostDiscovered> DiscoverHosts2(TimeSpan delay)
        {
            return _nodeDetector.GetNodes(delay).Values.ToDictionary(node => node.Name, node => new NgpNodeHostDiscovered(){NodeId = node.Name, Endpoints =  node.Endpoints,NativeBLEndpoints = node.NativeBLEndpoints});
        }
        

        public void Dispose()
        {
            _nodeDetector.Dispose();
        }
    }
}
