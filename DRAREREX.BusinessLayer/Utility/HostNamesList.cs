using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.Utility;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;

namespace DRAREREX.BusinessLayer.Utility
{
    /// <summary>
    /// The servers the programs offer to connect to: this machine, and the nodes that a discovery on the network
    /// (044's host discoverer) finds, with their endpoints. Refresh runs a discovery in the background; when it
    /// ends, DiscoverHostsUpdated is raised on the thread (synchronization context) that made the list.
    /// </summary>
    public class HostNamesList : IDisposable
    {
        private static readonly TimeSpan DISCOVERY_TIME = TimeSpan.FromSeconds(3);

        private readonly object _lock = new object();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private List<ConnectionNode> _nodes = new List<ConnectionNode> { new ConnectionNode(Environment.MachineName, string.Empty, string.Empty) };
        private IHostDiscoverer _discoverer = Root.CreateHostDiscoverer();
        private int _running;

        public event EventHandler DiscoverHostsUpdated;

        public ICollection<ConnectionNode> ConnectionNodes
        {
            get
            {
                lock (_lock)
                    return _nodes.ToList();
            }
        }

        /// <summary>Starts a discovery, unless one runs already.</summary>
        public void Refresh()
        {
            if (Interlocked.Exchange(ref _running, 1) == 1)
                return;
            ThreadPool.QueueUserWorkItem(_ => discover());
        }

        private void discover()
        {
            try
            {
                IHostDiscoverer discoverer;
                lock (_lock)
                    discoverer = _discoverer;
                if (discoverer == null)
                    return;

                var found = discoverer.DiscoverHosts(DISCOVERY_TIME);
                var nodes = new List<ConnectionNode>();
                if (!found.Keys.Any(name => string.Equals(name, Environment.MachineName, StringComparison.OrdinalIgnoreCase)))
                    nodes.Add(new ConnectionNode(Environment.MachineName, string.Empty, string.Empty));
                nodes.AddRange(found.Select(node => new ConnectionNode(node.Key, node.Value, string.Empty)));
                Log.Info("[HostNamesList]: {0} server(s) found", found.Count);
                lock (_lock)
                {
                    if (_discoverer == null)
                        return;
                    _nodes = nodes;
                }
                onUpdated();
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[HostNamesList]: The discovery of servers failed");
            }
            finally
            {
                Interlocked.Exchange(ref _running, 0);
            }
        }

        private void onUpdated()
        {
            if (_context != null)
                _context.Post(_ => DiscoverHostsUpdated?.Invoke(this, EventArgs.Empty), null);
            else
                DiscoverHostsUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            IHostDiscoverer discoverer;
            lock (_lock)
            {
                discoverer = _discoverer;
                _discoverer = null;
            }
            discoverer?.Dispose();
        }
    }
}
