/*
 * The garvito.ru.NotificationService IDL module, which no part declares: the SMS and e-mail messages that the
 * NvrLogic service's rule actions (044 ServerSide) send and store in the event database.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.NotificationService
{
    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NotificationService/SMS:1.0")]
    public struct SMS : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0), StringValue, WideChar(false)] public string Recipient;
        [ExplicitSerializationOrderNr(1), StringValue, WideChar(true)] public string Message;
        [ExplicitSerializationOrderNr(2)] public garvito.ru.Notification.DateTime SendTime;
    }

    [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
    [RepositoryID("IDL:garvito.ru/NotificationService/EMail:1.0")]
    public struct EMail : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0), IdlSequence(0), StringValue, WideChar(false)] public string[] Recipients;
        [ExplicitSerializationOrderNr(1), StringValue, WideChar(true)] public string Subject;
        [ExplicitSerializationOrderNr(2), StringValue, WideChar(true)] public string Message;
        [ExplicitSerializationOrderNr(3)] public garvito.ru.Notification.DateTime MessageTime;
    }
}
