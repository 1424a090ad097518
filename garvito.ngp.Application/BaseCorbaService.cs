using System;
using System.Runtime.Remoting;

namespace garvito.ngp.Application
{
    /// <summary>
    /// The base of the objects an application serves: a servant lives until it is disposed, and
    /// disposing it stops serving it.
    /// </summary>
    public abstract class BaseCorbaService : MarshalByRefObject, IDisposable
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public virtual void Dispose()
        {
            RemotingServices.Disconnect(this);
        }
    }
}
