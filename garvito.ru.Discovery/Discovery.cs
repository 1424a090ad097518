/*
 * The garvito.ru.Discovery IDL module, which no part declares: the device discovery service that
 * 006's SerialPortConfigurator starts. The rest of the module comes in with the parts that use it.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.Discovery
{
    [RepositoryID("IDL:garvito.ru/Discovery/DeviceDiscovery:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface DeviceDiscovery : IIdlEntity
    {
        [FromIdlName("Discover")]
        void Discover([StringValue, WideChar(false)] string offerType);
    }
}
