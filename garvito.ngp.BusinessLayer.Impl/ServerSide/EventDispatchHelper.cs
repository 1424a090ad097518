/*
 * Hands out one sink connection per channel name, created lazily in a child of the given
 * container, and disposes all of them together with that container. A null connection map marks
 * the helper as disposed.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    class EventDispatchHelper : IDisposable
    {
        private Common.IContainer _container;

        private object _lock = new object();

        /// <summary>
        /// Set to null by Dispose; any later GetSinkConnection call sees that and throws
        /// ObjectDisposedException.
        /// </summary>
        private Dictionary<string, CommonNotification.SinkConnection> _sinkConnections =
            new Dictionary<string, CommonNotification.SinkConnection>();

        public EventDispatchHelper(Common.IContainer container)
        {
            _container = container.CreateContainer();
        }

        public CommonNotification.SinkConnection GetSinkConnection(string channel)
        {
            lock (_lock)
            {
                if (_sinkConnections == null)
                    throw new ObjectDisposedException("EventDispatchHelper");

                CommonNotification.SinkConnection sc = null;
                // A repeated channel returns the cached connection, so every caller asking for one
                // channel shares one instance.
                if (!_sinkConnections.TryGetValue(channel, out sc))
                {
                    sc = new CommonNotification.SinkConnection(_container, channel);
                    _sinkConnections.Add(channel, sc);
                }

                return sc;
            }
        }

        public void Dispose()
        {
            Dictionary<string, CommonNotification.SinkConnection> sinkConnections = null;
            lock (_lock)
            {
                // The map is detached under the lock and disposed outside it, so a second Dispose
                // call finds null and returns without disposing anything twice.
                sinkConnections = _sinkConnections;
                _sinkConnections = null;
            }

            if (sinkConnections == null)
                return;

            foreach (CommonNotification.SinkConnection conn in sinkConnections.Values)
            {
                conn.Dispose();
            }
            if (_container != null)
            {
                _container.Dispose();
                _container = null;
            }
        }
    }
}
