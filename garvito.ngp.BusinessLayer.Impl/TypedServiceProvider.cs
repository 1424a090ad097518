/*
 * Layers the service-provider surface over TypedContainer and ties the container to the Host it
 * belongs to. Its factory, create and delete operations throw until a derived provider overrides
 * them, and DiscoveryProvider stays null unless overridden.
 */
using System;
using System.ComponentModel;
using System.Linq;

using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class TypedServiceProvider<T> : TypedContainer<T>, ITypedServiceProvider<T>
        where T : class, IComponent
    {
        public IHost ParentHost
        {
            // Returns null when the parameterless constructor was used.
            get { return HostImpl; }
        }
        protected Host HostImpl
        {
            get;
            private set;
        }

        public virtual IDiscoveryProvider DiscoveryProvider
        {
            get { return null; }
        }

        public TypedServiceProvider()
        {
        }

        public TypedServiceProvider(Host parentHost)
        {
            HostImpl = parentHost;
        }

        public virtual IConfigurableFactoryMethod CreateFactoryMethod()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual void Create(string name /*AccessPoint*/, params object[] createParams)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Delete(string name)
        {
            // Lookup returns null for an unknown name, so Delete(T) then receives null.
            Delete(Lookup(name));
        }

        public virtual void Delete(T t)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
