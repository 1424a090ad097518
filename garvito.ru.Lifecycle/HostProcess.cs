/*
 * Declares the remote interface of a host process that manages services. It activates a service
 * and returns a ServiceControl for it, deactivates a service, shuts down, reopens log channels and
 * changes log levels. Two operations exchange arrays of SActualStatus and SDesiredState, so a
 * caller can read the current state and send a batch of changes in one call.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle {

  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/HostProcess:1.0"), Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface)]
  public interface HostProcess : Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// Raises XActivationFailure when activation fails. Only the module name is sent as a wide
    /// string; the other three arguments are narrow strings.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.Lifecycle.HostProcess_package.XActivationFailure))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ActivateService")]
    garvito.ru.Lifecycle.ServiceControl ActivateService([Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string sModuleName, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string sServiceType, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string sObjectID, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string sConfig);

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("DeactivateService")]
    void DeactivateService([Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string sServiceType, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string sObjectID);

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Shutdown")]
    void Shutdown();

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReopenLogChannels")]
    void ReopenLogChannels();

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("TraversalChangeLogLevel")]
    void TraversalChangeLogLevel(int logLevel, int taoLevel);

    /// <summary>
    /// IdlSequenceAttribute(0) marks an unbounded sequence, so the returned array has no fixed
    /// length limit.
    /// </summary>
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetActualStatuses")]
    garvito.ru.Lifecycle.SActualStatus[] GetActualStatuses();

    /// <summary>
    /// The diff array is also an unbounded sequence, of desired states rather than statuses.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("UpdateStates")]
    void UpdateStates([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] garvito.ru.Lifecycle.SDesiredState[] diff);
  }
}
#pragma warning restore 1591
