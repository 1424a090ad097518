using System;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [IdlEnumAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/LF_Reason:1.0")]
  public enum LF_Reason {
    LF_Other = 0,
    LF_NotFound = 1,
    LF_Invalid = 2,
    LF_Mismatch = 3,
    LF_OutOfRange = 4,
    LF_LimitExceeded = 5,
    LF_LeaseExpired = 6,
    LF_Inactive = 7,
    LF_Unavailable = 8,
  }
}
