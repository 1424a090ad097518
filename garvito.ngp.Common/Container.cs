/*
 * Hands out child containers that share one naming service and resolves string names through that
 * service. Each child is registered with the container that created it. Disposing a container
 * disposes every child, so a whole tree of containers is released from its root.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using omg.org.CosNaming;

namespace garvito.ngp.Common
{
    internal class Container : IContainer
    {
        protected NamingContextExt _namingService = null;
        /// <summary>
        /// Stays null until the first CreateContainer, and is reset to null by Dispose, so a later
        /// CreateContainer starts a fresh list.
        /// </summary>
        private List<IContainer> _containers = null;
        private object _lock = new object();
        private readonly List<Application.BaseCorbaService> _services = new List<Application.BaseCorbaService>();

        internal Container(NamingContextExt namingService)
        {
            _namingService = namingService;
        }

        #region IContainer Members

        public IContainer CreateContainer()
        {
            IContainer temp = new Container(_namingService);
            lock (_lock)
            {
                if (_containers == null)
                {
                    _containers = new List<IContainer>();
                }
                _containers.Add(temp);
            }
            return temp;
        }

        /// <summary>
        /// An empty or null name resolves nothing and returns the naming context itself, cast to
        /// MarshalByRefObject.
        /// </summary>
        public System.MarshalByRefObject FindExternalObject(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return _namingService.resolve_str(name);
            }
            return (System.MarshalByRefObject)_namingService;
        }

        /// <summary>
        /// Serves the object on this process's channel until it is removed or the container is disposed.
        /// </summary>
        public void Add(Application.BaseCorbaService service)
        {
            RemotingServices.Marshal(service);
            lock (_lock)
            {
                _services.Add(service);
            }
        }

        public void Remove(Application.BaseCorbaService service)
        {
            lock (_lock)
            {
                _services.Remove(service);
            }
            RemotingServices.Disconnect(service);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Children are disposed while the lock is held. Each child is a Container, so its own
        /// children are disposed in turn before this list is cleared.
        /// </summary>
        public virtual void Dispose()
        {
            lock (_lock)
            {
                if (_containers != null)
                {
                    foreach (var cont in _containers)
                    {
                        cont.Dispose();
                    }
                    _containers.Clear();
                    _containers = null;
                }
                foreach (var service in _services)
                {
                    RemotingServices.Disconnect(service);
                }
                _services.Clear();
            }
        }

        #endregion
    }
}
