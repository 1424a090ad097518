/*
 * Client-side view of one host: its root container, node and host names, object resolution by uid,
 * and the offers manager used to register hosts and reach their offers.
 */
using System;

using omg.org.CosTrading;

using garvito.ngp.Common;
using garvito.ru.InfraServer;
using garvito.ru.HostAgentComponent;
using garvito.ru.Common;
using garvito.ru.InfraServer._New;


namespace ConfiguratorInterface
{
    public interface IClientHelper
    {
        IContainer RootContainer { get; }
        MarshalByRefObject ResolveObject(string uid);
        String Node { get; }
        String HostName { get; }

        IOffersManager OffersManager { get; }
    }
}
