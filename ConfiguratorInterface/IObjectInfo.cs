/*
 * Describes one system object returned by IManager: its name, type, uid, a mutable status, and its
 * offer read as a chosen ServiceOffer type.
 */
using garvito.ru.InfraServer;

namespace ConfiguratorInterface
{
    public interface IObjectInfo
    {
        string name { get; }
        string type { get; }
        string uid { get; }
        T offer<T>() where T: ServiceOffer, new();
        EStatus status { get; set; }
    }
}
