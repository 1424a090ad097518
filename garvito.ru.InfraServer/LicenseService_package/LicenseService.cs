namespace garvito.ru.InfraServer.LicenseService_package
{
  using System;


  #region IDL enum definition: LS_Status

  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LS_Status:1.0")]
  [System.SerializableAttribute()]
  [Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
  public enum LS_Status : int {
    LS_OK = (int) 0,
    LS_OK_ExpireSoon = (int) 1,
    LS_NoKey = (int) 2,
    LS_InvalidKey = (int) 3,
    LS_MismatchingKey = (int) 4,
    LS_Expired = (int) 5,
    LS_DemoActive = (int) 6,
    LS_DemoInactive = (int) 7,
    LS_DemoExpired = (int) 8,
    LS_Unavailable = (int) 9,
    // Names 044 LicenseServiceClient maps to the service's status: a leader with a key, a key that
    // expires soon, no key, a leader whose key did not load, a key bound to another host, an expired
    // key, a service shut down; the follower, independent and supervisor roles have no counterpart
    // here and take the remaining (demo) values.
    LS_ST_LEADER = LS_OK,
    LS_ST_LICENSE_EXPIRING = LS_OK_ExpireSoon,
    LS_ST_NO_LICENSE_PRESENT = LS_NoKey,
    LS_ST_LEADER_NO_KEY_LOADED = LS_InvalidKey,
    LS_ST_HOSTLOCK = LS_MismatchingKey,
    LS_ST_LICENSE_EXPIRED = LS_Expired,
    LS_ST_FOLLOWER = LS_DemoActive,
    LS_ST_INDEPENDENT = LS_DemoInactive,
    LS_ST_SUPERVISOR = LS_DemoExpired,
    LS_ST_SHUTDOWN = LS_Unavailable,
    // A condition's status before any is known (044 LicenseServerCondition); the service sends none.
    UNDEFINED = 10
  };

  #endregion

  #region IDL enum definition: LV_ValidationStatus

  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LV_ValidationStatus:1.0")]
  [System.SerializableAttribute()]
  [Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
  public enum LV_ValidationStatus : int {
    VS_OK = (int) 0,
    VS_InvalidKey = (int) 1,
    VS_MismatchingKey = (int) 2
  };

  #endregion
}
