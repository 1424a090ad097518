/*
 * Return codes of the distribution call, marshalled as an IDL enum: DT_OK is 0 and DT_Again is 1.
 */
using System;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer.LicenseService_package {
  [Serializable]
  [IdlEnumAttribute()]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService/EDT_Retcode:1.0")]
  public enum EDT_Retcode {
    DT_OK = 0,
    DT_Again = 1,
    // 044 LicenseServiceClient: the key was distributed.
    LS_DKS_OK = DT_OK,
  }
}
