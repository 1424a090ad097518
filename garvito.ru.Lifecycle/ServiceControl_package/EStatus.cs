/*
 * Lists the states that GetStatus and SActualStatus report. The zero value is ESRunning, so an
 * SActualStatus that was never assigned reads as running.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle.ServiceControl_package {

  [global::System.Serializable, Ch.Elca.Iiop.Idl.IdlEnumAttribute(), Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/ServiceControl/EStatus:1.0")]
  public enum EStatus : int {
    ESRunning = 0, 
    ESStopped = 1, 
    ESStarting = 2, 
    ESStopping = 3, 
    ESLicenseFailed = 4, 
  }
}
#pragma warning restore 1591
