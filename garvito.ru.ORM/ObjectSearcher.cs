/*
 * Declares, for IIOP.NET, remote search operations keyed by a JPEG image, origin ids, object ids
 * or an ObjectVector. They include stranger searches, a contact search, and a lookup of an
 * ObjectVector for an isFace flag and a timestamp. Paging goes through ref parameters, which
 * IIOP.NET maps to IDL inout: offset in FindSimilarObjects and FindStrangers, and pageToken in
 * FindContacts, are sent in, and the callee's new value is written back into the caller's
 * variable. QueryObjectVector returns the ObjectVector type that FindSimilarObjects and
 * FindContacts take, so its result can feed either search.
 */
namespace garvito.ru.ORM {
using garvito.ru.Notification;
using omg.org.CORBA;
using Ch.Elca.Iiop.Idl;
using System;
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/ORM/ObjectSearcher:1.0")]
[Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
// A search's session is the request id (a Guid) that 044 Host makes for each search.
public interface ObjectSearcher : Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// DBError is declared, so IIOP.NET raises a server DBError in the caller as a .NET exception.
    /// FindContacts declares it too; the two stranger searches do not.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("FindSimilarObjects")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.ORM.DBError))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    garvito.ru.ORM.SimilarObject[] FindSimilarObjects(garvito.ru.Notification.Guid session,
                                                     bool isFace,
                                                     [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] byte[] jpegImage,
                                                     garvito.ru.Notification.TimeRange range,
                                                     float minimalScore,
                                                     [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] string[] originIDs,
                                                     [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] garvito.ru.Notification.Guid[] objectIds,
                                                     garvito.ru.ORM.ObjectVector vector,
                                                     int limit,
                                                     ref int offset);
    /// <summary>
    /// Takes no range, limit or offset, and minimalScore comes before jpegImage, the reverse of
    /// FindSimilarObjects.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("FindStrangersByObjects")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    garvito.ru.ORM.SimilarObject[] FindStrangersByObjects(garvito.ru.Notification.Guid session, bool isFace, float minimalScore, [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] byte[] jpegImage, [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] garvito.ru.Notification.Guid[] objectIds, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] string[] originIDs);
    /// <summary>
    /// Pages like FindSimilarObjects with limit and ref offset, but takes no image, object ids or
    /// vector.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("FindStrangers")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    garvito.ru.ORM.SimilarObject[] FindStrangers(garvito.ru.Notification.Guid session, bool isFace, float minimalScore, garvito.ru.Notification.TimeRange range, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] string[] originIds, int limit, ref int offset);
    // 044 Host: the contacts of the persons found, a page at a time (pageToken is where the next page starts).
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("FindContacts")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.ORM.DBError))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    string[] FindContacts(garvito.ru.Notification.Guid session, [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] byte[] jpegImage, garvito.ru.Notification.TimeRange range, float minimalScore, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] string[] originIDs, [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] garvito.ru.Notification.Guid[] objectIds, garvito.ru.ORM.ObjectVector vector, int limit, ref garvito.ru.Notification.DateTime pageToken, int contactInterval);
    /// <summary>
    /// Takes no session, so the call is not tied to a search Guid.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("QueryObjectVector")]
    garvito.ru.ORM.ObjectVector QueryObjectVector(bool isFace, garvito.ru.Notification.DateTime objectTime);
}
}
