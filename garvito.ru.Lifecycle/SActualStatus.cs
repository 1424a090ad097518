/*
 * Holds one entry of the report that GetActualStatuses returns: a service name, its EStatus, a
 * desired and an actual revision, and a progress value. The ExplicitSerializationOrderNr numbers
 * fix the order in which fields are sent. Moving a declaration therefore leaves the layout sent
 * over IIOP unchanged, but changing a number does not. LayoutKind.Auto only affects the in-memory
 * layout.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle {

  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered, global::System.SerializableAttribute(), Ch.Elca.Iiop.Idl.IdlStructAttribute(), Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/SActualStatus:1.0")]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
  public struct SActualStatus : Ch.Elca.Iiop.Idl.IIdlEntity {
    #region Constructors
    /// <summary>
    /// Copies each argument into the field of the same name; the parameters hide the fields, so the
    /// this. prefix is required.
    /// </summary>
    public SActualStatus(string ServiceName, garvito.ru.Lifecycle.ServiceControl_package.EStatus Status, long DesiredRevision, long ActualRevision, long Progress) {
      this.ServiceName = ServiceName;
      this.Status = Status;
      this.DesiredRevision = DesiredRevision;
      this.ActualRevision = ActualRevision;
      this.Progress = Progress;
    }
    #endregion

    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string ServiceName; 
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    public garvito.ru.Lifecycle.ServiceControl_package.EStatus Status; 
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    public long DesiredRevision; 
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    public long ActualRevision; 
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
    public long Progress; 
  }
}
#pragma warning restore 1591
