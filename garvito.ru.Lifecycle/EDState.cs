/*
 * Lists the states an SDesiredState entry can ask for. Each state is sent over IIOP as its enum
 * value.
 */
#pragma warning disable 1591

namespace garvito.ru.Lifecycle {

  [global::System.Serializable, Ch.Elca.Iiop.Idl.IdlEnumAttribute(), Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Lifecycle/EDState:1.0")]
  public enum EDState : int {
    EDStarted = 0, 
    EDStopped = 1, 
    EDDeactivated = 2, 
  }
}
#pragma warning restore 1591
