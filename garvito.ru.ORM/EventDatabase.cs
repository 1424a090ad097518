/*
 * Exposes the event database's remote operations to .NET code through IIOP.NET: paged reads of
 * several event kinds and bookmarks, two counts, an interval lookup, a query cancel, a clean-up
 * and a call that hands JsonEvent records in. Every Read operation takes a session Guid first, and
 * CancelQuery takes only that Guid, so the session a read was started with is the handle for
 * stopping it. ReadEvents, ReadTextEvents and ReadAlerts share one shape: a TimeRange, a wide
 * filter string, then limit, offset and a sort flag. The two counts take the same first three
 * arguments without the paging ones.
 */
namespace garvito.ru.ORM {
using garvito.ru.Notification;
using omg.org.CORBA;
using Ch.Elca.Iiop.Idl;
using System;
/// <summary>
/// IIOP.NET identifies the interface by this repository id when a remote reference is narrowed to
/// it, so the id must match the IDL text exactly.
/// </summary>
[Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/ORM/EventDatabase:1.0")]
// A query's session is the request id (a Guid) that 044's callers make for each query.
public interface EventDatabase : Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// IdlSequence(0) marks an unbounded sequence. Guid is fully qualified because System and
    /// garvito.ru.Notification are both imported, and a bare Guid would be ambiguous.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadEvents")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    string[] ReadEvents(garvito.ru.Notification.Guid session, garvito.ru.Notification.TimeRange range, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string filters, int limit, int offset, bool descending);
    /// <summary>
    /// Takes the same session, range and filters as ReadEvents but no paging arguments, so it gives
    /// the total a caller can page through with ReadEvents.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadCount")]
    int ReadCount(garvito.ru.Notification.Guid session, garvito.ru.Notification.TimeRange range, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string filters);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadTextEvents")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    string[] ReadTextEvents(garvito.ru.Notification.Guid session, garvito.ru.Notification.TimeRange range, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string filters, int limit, int offset, bool descending);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadTextCount")]
    int ReadTextCount(garvito.ru.Notification.Guid session, garvito.ru.Notification.TimeRange range, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string filters);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadAlerts")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    string[] ReadAlerts(garvito.ru.Notification.Guid session, garvito.ru.Notification.TimeRange range, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string filters, int limit, int offset, bool descending);
    /// <summary>
    /// searchPredicate sits between filters and limit, so the argument order here differs from the
    /// other paged reads.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadLprEvents")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    string[] ReadLprEvents(garvito.ru.Notification.Guid session, garvito.ru.Notification.TimeRange range, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string filters, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string searchPredicate, int limit, int offset, bool descending);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CancelQuery")]
    bool CancelQuery(garvito.ru.Notification.Guid session);
    /// <summary>
    /// Takes no TimeRange and no sort flag, unlike the other paged reads.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadConfigEvents")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    string[] ReadConfigEvents(garvito.ru.Notification.Guid session, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string filters, int limit, int offset);
    /// <summary>
    /// camera and archive are narrow IDL strings (WideChar false), unlike the wide filter strings
    /// elsewhere; flipping a flag changes the wire type and breaks the match with the IDL.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadValuableIntervals")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    garvito.ru.Notification.TimeRange[] ReadValuableIntervals(garvito.ru.Notification.Guid session, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string camera, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string archive, garvito.ru.Notification.TimeRange range);
    /// <summary>
    /// Here the sort flag is named orderByDesc and comes before commentText rather than last.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReadBookmarks")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    string[] ReadBookmarks(garvito.ru.Notification.Guid session, garvito.ru.Notification.TimeRange range, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] string[] cameras, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] string[] archives, int limit, int offset, bool orderByDesc, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string commentText);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CleanUp")]
    void CleanUp(garvito.ru.Notification.DateTime timestamp, bool includeInternalCfg, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string identifyYourself);
    /// <summary>
    /// Passes a whole unbounded sequence of JsonEvent structs in one request and gets nothing back,
    /// so a failure can reach the caller only as an exception.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PassEvents")]
    void PassEvents([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] garvito.ru.ORM.JsonEvent[] seq);
}
}
