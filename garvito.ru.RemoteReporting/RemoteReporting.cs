/*
 * The garvito.ru.RemoteReporting IDL module, which no part declares: the GSM and e-mail notifiers' services
 * that 044's notifier tests send a message through and then poll for its state.
 */
using System;
using Ch.Elca.Iiop.Idl;
using garvito.ru.ORM;

namespace garvito.ru.RemoteReporting
{
    [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/RemoteReporting/EActionState:1.0")]
    public enum EActionState
    {
        IN_PROGRESS,
        OK,
        FAIL
    }

    [RepositoryID("IDL:garvito.ru/RemoteReporting/GSMNotifier:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface GSMNotifier : IIdlEntity
    {
        /// <summary>Sends the SMS the event describes; returns the id to poll its state by.</summary>
        [FromIdlName("SendSMS")]
        garvito.ru.Notification.Guid SendSMS(JsonEvent sms);

        [FromIdlName("ActionState")]
        EActionState ActionState(garvito.ru.Notification.Guid id);
    }

    [RepositoryID("IDL:garvito.ru/RemoteReporting/EMailNotifier:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface EMailNotifier : IIdlEntity
    {
        /// <summary>Sends the e-mail the event describes; returns the id to poll its state by.</summary>
        [FromIdlName("SendEMail")]
        garvito.ru.Notification.Guid SendEMail(JsonEvent email);

        [FromIdlName("ActionState")]
        EActionState ActionState(garvito.ru.Notification.Guid id);
    }
}
