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
    // Names 044 LicenseUtils uses.
    LF_OTHER = LF_Other,
    LF_NOT_FOUND = LF_NotFound,
    LF_INVALID = LF_Invalid,
    LF_MISMATCH = LF_Mismatch,
    LF_OUT_OF_RANGE = LF_OutOfRange,
    LF_LIMIT_EXCEEDED = LF_LimitExceeded,
    LF_EXPIRED = LF_LeaseExpired,
    // Names 044 LicenseServiceClient uses: no key (unlicensed), the feature is not in the key, the
    // leases are spent (the pool is empty: the one 044 refuses a launch on), the lease expires, the
    // node is not the leader (inactive), the service is still starting (unavailable).
    UNLICENSED = LF_NotFound,
    NOT_ENOUGH_FEATURE = LF_OutOfRange,
    REMOTE_AIR_POOL_EMPTY = LF_LimitExceeded,
    DISTRIBUTED_AIR_POOL_EMPTY = LF_Mismatch,
    LICENSE_EXPIRE_SOON = LF_LeaseExpired,
    NODE_IS_NOT_LEADER = LF_Inactive,
    STARTING_UP = LF_Unavailable,
  }
}
