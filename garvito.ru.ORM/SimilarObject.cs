/*
 * Defines an IDL struct passed by value over IIOP that describes one matched object. It holds two
 * Guid identifiers, the time and the source (camera, archive and channel), the raw record bytes,
 * an attributes string and a float score.
 */
namespace garvito.ru.ORM {
using garvito.ru.Notification;
using System;
[Ch.Elca.Iiop.Idl.IdlStructAttribute("SimilarObject")]
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/ORM/SimilarObject:1.0")]
[System.SerializableAttribute()]
public sealed class SimilarObject : Ch.Elca.Iiop.Idl.IdlStructBase {
    /// <summary>
    /// Indices 0 to 8 set the marshalling order, so the peer's IDL has to list the members in the
    /// same sequence.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(0)]
    public garvito.ru.Notification.Guid originId = default(garvito.ru.Notification.Guid);
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(1)]
    public garvito.ru.Notification.Guid objectId = default(garvito.ru.Notification.Guid);
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(2)]
    public garvito.ru.Notification.DateTime time = default(garvito.ru.Notification.DateTime);
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(3)]
    public string cameraId = default(string);
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(4)]
    public string archiveId = default(string);
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(5)]
    public int channelNumber = default(int);
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(6)]
    public byte[] record = default(byte[]);
    [Ch.Elca.Iiop.Idl.ORBOptionalAttribute()]
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(7)]
    public string attributes = default(string);
    /// <summary>
    /// score is the only member here without ORBOptional, and nothing in this struct limits its
    /// range.
    /// </summary>
    [Ch.Elca.Iiop.Idl.IdlMemberAttribute(8)]
    public float score = default(float);
    /// <summary>
    /// The constructor leaves every field at its default: null for references, and zero for
    /// channelNumber and score.
    /// </summary>
    public SimilarObject() {
    }
}
}
