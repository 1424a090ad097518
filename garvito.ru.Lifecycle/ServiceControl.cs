/*
 * Declares the remote control object that ActivateService returns for one service: start, stop,
 * status query and license checks.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle {

  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/ServiceControl:1.0"), Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface)]
  public interface ServiceControl : Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// Start can raise either NotStarted or XBadConfiguration, so callers must handle both.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.Lifecycle.ServiceControl_package.NotStarted))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.Lifecycle.ServiceControl_package.XBadConfiguration))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Start")]
    void Start();

    /// <summary>
    /// The C# method is named _Stop, but calls go to the IDL operation Stop.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Stop")]
    void _Stop();

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetStatus")]
    garvito.ru.Lifecycle.ServiceControl_package.EStatus GetStatus();

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("IsLicensed")]
    bool IsLicensed();

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("utest_SetLicenseFailed")]
    void utest_SetLicenseFailed();
  }
}
#pragma warning restore 1591
