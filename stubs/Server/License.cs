// Stand-in for the vendor server's licence service (garvito.ru.InfraServer.LicenseService). A licence
// server's stand-in always refuses: this node has no key, licenses no feature, and refuses every key
// pushed to it.
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.LicenseService_package;

namespace NgpServerStub
{
    public class LicenseServant : Servant, LicenseService
    {
        private static LicenseFailed NoKey()
        {
            return new LicenseFailed { reason = LF_Reason.LF_NotFound, comment = "no licence key" };
        }

        public LS_Status GetStatus() { return LS_Status.LS_NoKey; }
        public Restriction[] GetLicenseRestrictions() { return new Restriction[0]; }
        public byte[] GetKeyBitstream() { return new byte[0]; }
        public string GetProductType() { throw NoKey(); }
        public void Probe(string serviceName, int quantity) { throw NoKey(); }
        public bool IsLicenseExpiring() { return false; }
        public bool IsSupervisorMode() { return false; }
        public bool IsGlobalMode() { return false; }

        public EDT_Retcode DistributeLicenseKey(DistributeArgs args)
        {
            throw new LicenseFailed { reason = LF_Reason.LF_Invalid, comment = "the stand-in refuses every licence key" };
        }

        public string GetLicenseID() { throw Unserved(); }
        public void UpdateLeasesOnRemote(LeaseInfo[] leases, out LeaseInfo[] updated, out LeaseInfo[] notUpdated) { throw Unserved(); }
        public HostInfo GetHostInfo() { throw Unserved(); }
        public HostInfo[] GetClusterInfo() { throw Unserved(); }
        public LV_ValidationStatus CheckLicenseMatch(byte[] key) { throw Unserved(); }
        public ValidPeriod GetValidPeriod() { throw Unserved(); }
        public LicenseKeyInfo GetLicenseKeyInfo() { throw Unserved(); }
        public void RegisterNodeOnRemote(string nodeName) { throw Unserved(); }
        public Restriction[] GetRemoteRestrictions(string nodeName) { throw Unserved(); }
        public LeaseInfo GetLease(string nodeName, string leaseName, string objectType, int count, ref string auth) { throw Unserved(); }
        public void GetLeasesOnRemote(string nodeName, LeaseForAcquire[] leases, out string[] acquired, out string[] declined) { throw Unserved(); }
        public LeaseInfo UpdateLease(LeaseInfo lease, ref string auth) { throw Unserved(); }
        public void Release(LeaseInfo lease, ref string auth) { throw Unserved(); }
        public void ReleaseLeases(string[] leasesIds) { throw Unserved(); }
        public GroupOperation GetOperation(string name) { throw Unserved(); }
    }
}
