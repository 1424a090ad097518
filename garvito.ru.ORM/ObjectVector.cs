/*
 * Defines an IDL struct that travels by value over IIOP. It pairs a snap string with its timestamp
 * and adds a sufficient flag.
 */
namespace garvito.ru.ORM {
using garvito.ru.Notification;
using System;
[Ch.Elca.Iiop.Idl.IdlStructAttribute("ObjectVector")]
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/ORM/ObjectVector:1.0")]
[System.SerializableAttribute()]
public sealed class ObjectVector : Ch.Elca.Iiop.Idl.IdlStructBase {
    /// <summary>
    /// IdlMember indices set the order in which members are marshalled, and that order has to match
    /// the IDL declaration on the other side.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(0)]
    public string snap = default(string);
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(1)]
    public garvito.ru.Notification.DateTime snapTimestamp = default(garvito.ru.Notification.DateTime);
    /// <summary>
    /// Unlike the two members above, sufficient carries no ORBOptional attribute.
    /// </summary>
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(2)]
    public bool sufficient = default(bool);
    public ObjectVector() {
    }
}
}
