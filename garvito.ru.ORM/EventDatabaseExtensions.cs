/*
 * Declares a remote interface mapped through IIOP.NET. Its two operations return further remote
 * objects, an ObjectSearcher and a RealtimeRecognizerConfiguration, so a client holding this one
 * reference can reach both.
 */
namespace garvito.ru.ORM {
using garvito.ru.Notification;
using Ch.Elca.Iiop.Idl;
using omg.org.CORBA;
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/ORM/EventDatabaseExtensions:1.0")]
[Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
public interface EventDatabaseExtensions : Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// FromIdlName keeps the IDL operation name that is sent on the wire, separate from the C#
    /// method name.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetObjectSearcher")]
    garvito.ru.ORM.ObjectSearcher GetObjectSearcher();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetRealtimeRecognizerConfiguration")]
    garvito.ru.ORM.RealtimeRecognizerConfiguration GetRealtimeRecognizerConfiguration();
}
}
