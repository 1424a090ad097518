namespace garvito.ru.ORM {
using Ch.Elca.Iiop.Idl;
// The event database as 044 names it ("hosts/<node>/EventDatabase.0"): the queries of EventDatabase, and the
// operations by which the NvrLogic service (044 ServerSide) stores the events it receives and raises, keeps
// its zones' arm state and cleans up old events (EventsCleaner).
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/ORM/AsipDatabase:1.0")]
[Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
public interface AsipDatabase : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.ORM.EventDatabase {
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertDetectorEvent")]
    void InsertDetectorEvent(garvito.ru.MMSS.DetectorEvent ev);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertStateEvent")]
    void InsertStateEvent(garvito.ru.Notification.StateEvent ev);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertIpDeviceStateEvent")]
    void InsertIpDeviceStateEvent(garvito.ru.Equipment.IpDeviceStateEvent ev);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertPtzEvent")]
    void InsertPtzEvent(garvito.ru.Equipment.PtzEvent ev);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertVolumeError")]
    void InsertVolumeError(garvito.ru.MMSS.FileError ev);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertActionExecutionEvent")]
    void InsertActionExecutionEvent(garvito.ru.NVRBL.ActionExecutionEvent ev);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertEMail")]
    void InsertEMail(garvito.ru.NotificationService.EMail msg);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertSMS")]
    void InsertSMS(garvito.ru.NotificationService.SMS msg);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertAlert")]
    void InsertAlert(garvito.ru.NVRBL.Alert alert);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("InsertAlertState")]
    void InsertAlertState(garvito.ru.NVRBL.AlertState state);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetZoneState")]
    void SetZoneState(garvito.ru.NVRBL.ZoneState state);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetZoneState")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.ORM.DBError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.ORM.EmptyResult))]
    garvito.ru.NVRBL.ZoneState GetZoneState([Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string zone);
    // The events older than timestamp go (EventDatabase.CleanUp is the later form with two more arguments).
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CleanUp")]
    void CleanUp(garvito.ru.Notification.DateTime timestamp);
}
}
