/*
 * Names the reason an XBadConfiguration was raised: a bad config document, a load failure or a bad
 * environment.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle.ServiceControl_package {

  [global::System.Serializable, Ch.Elca.Iiop.Idl.IdlEnumAttribute(), Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/ServiceControl/EXReason:1.0")]
  public enum EXReason : int {
    EXBadConfigDocument = 0, 
    EXLoadFailure = 1, 
    EXBadEnvironment = 2, 
  }
}
#pragma warning restore 1591
