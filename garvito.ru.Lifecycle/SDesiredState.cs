/*
 * Describes one entry of the diff passed to UpdateStates: the target EDState, module name, service
 * type, object ID, configuration text and a revision. The string fields match the four
 * ActivateService arguments, including the wide-string module name. Fields are sent in the order
 * given by their order numbers.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle {

  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered, global::System.SerializableAttribute(), Ch.Elca.Iiop.Idl.IdlStructAttribute(), Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/SDesiredState:1.0")]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
  public struct SDesiredState : Ch.Elca.Iiop.Idl.IIdlEntity {
    #region Constructors
    /// <summary>
    /// Assigns each parameter to the field of the same name. The default struct value leaves every
    /// string null and State at EDStarted, because that is the zero value.
    /// </summary>
    public SDesiredState(garvito.ru.Lifecycle.EDState State, string ModuleName, string ServiceType, string ObjectID, string sConfig, long Revision) {
      this.State = State;
      this.ModuleName = ModuleName;
      this.ServiceType = ServiceType;
      this.ObjectID = ObjectID;
      this.sConfig = sConfig;
      this.Revision = Revision;
    }
    #endregion

    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    public garvito.ru.Lifecycle.EDState State; 
    /// <summary>
    /// The only wide-string field here, matching the wide sModuleName parameter of ActivateService.
    /// </summary>
    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    public string ModuleName; 
    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string ServiceType; 
    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string ObjectID; 
    [Ch.Elca.Iiop.Idl.StringValueAttribute]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string sConfig; 
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(5)]
    public long Revision; 
  }
}
#pragma warning restore 1591
