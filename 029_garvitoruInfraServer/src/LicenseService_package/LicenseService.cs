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
