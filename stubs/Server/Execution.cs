// Stand-in for the vendor server's execution manager and dictionary (garvito.ru.InfraServer
// ExecutionManager, Dictionary): the run state of the node's configured objects (no process is started;
// an object is started or stopped by name and the change is an item status event) and what the node
// knows of object and offer types, taken from its configuration. An object that needs licensed
// features does not start: the node has no licence key (S_LicenseFailed).
using System.Collections.Generic;
using System.Linq;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.DictionaryBase_package;
using garvito.ru.InfraServer.Dictionary_package;
using garvito.ru.InfraServer.ExecutionManager_package;
using garvito.ru.InfraServer._New;
using garvito.ru.Notification;
using omg.org.CosNaming;

namespace NgpServerStub
{
    public partial class ExecutionManagerServant : Servant, ExecutionManager
    {
        private readonly Node _node;
        private readonly Dictionary<string, EStatus> _states = new Dictionary<string, EStatus>();

        public ExecutionManagerServant(Node node) { _node = node; }

        private string ItemName(NameComponent[] name)
        {
            string key = Idl.Key(name);
            return key.StartsWith("hosts/") ? key : "hosts/" + _node.Name + "/" + key;
        }

        /// <summary>Follows the node's configuration: new objects set to start automatically are started.</summary>
        public void ConfigChanged(SItemStatus change)
        {
            lock (_states)
            {
                if (change.Status == EStatus.S_Removed)
                    _states.Remove(change.ItemName);
                else if (change.Status == EStatus.S_Added)
                {
                    _states[change.ItemName] = EStatus.S_Stopped;
                    try
                    {
                        if (_node.LocalPacket(change.ItemName).Meta.StartupType == EStartupType.START_AUTO)
                            Set(change.ItemName, true);
                    }
                    catch (OperationFailed) { }
                }
            }
        }

        private void Set(string itemName, bool started)
        {
            SConfigPacket packet = _node.LocalPacket(itemName);
            if (packet.ServiceName == null)
                throw new InvalidName { Reason = itemName + " is not configured" };
            EStatus status = !started ? EStatus.S_Stopped
                : packet.Meta.LicensedFeatures.Any(f => f.Count > 0) ? EStatus.S_LicenseFailed : EStatus.S_Started;
            lock (_states)
                _states[itemName] = status;
            _node.InfraEvents.Post(Idl.Event(EEventScope.SCOPE_NODE, itemName,
                new SItemStatus(itemName, status, Idl.Now(), packet.Version.Id)));
            if (status == EStatus.S_LicenseFailed)
                throw new OperationFailed { instance = packet.ServiceName, reason = "no licence key for " + itemName };
        }

        public SItemStatus[] GetStatuses()
        {
            lock (_states)
            {
                return _node.LocalConfig.Packets().Select(p =>
                {
                    string item = "hosts/" + _node.Name + "/" + Idl.Key(p.ServiceName);
                    EStatus status;
                    return new SItemStatus(item, _states.TryGetValue(item, out status) ? status : EStatus.S_Stopped,
                        Idl.Now(), p.Version.Id);
                }).ToArray();
            }
        }


        public void RestartService(NameComponent[] theName)
        {
            _Stop(theName, false);
            Start(theName, false);
        }

        public void StartServices(NameComponent[][] names) { foreach (var n in names) Start(n, false); }
        public void StopServices(NameComponent[][] names) { foreach (var n in names) _Stop(n, false); }
        public void RestartServices(NameComponent[][] names) { foreach (var n in names) RestartService(n); }

        public void StartApplications()
        {
            foreach (SConfigPacket p in _node.LocalConfig.Packets())
            {
                try { Start(p.ServiceName, false); }
                catch (OperationFailed) { }
            }
        }

        public void StopApplications()
        {
            foreach (SConfigPacket p in _node.LocalConfig.Packets())
                _Stop(p.ServiceName, false);
        }

        /// <summary>Started, stopped (or refused its licence), or unknown for an object the node does not hold.</summary>
        public ServiceStatus GetStatus(NameComponent[] theName)
        {
            string item = ItemName(theName);
            if (_node.LocalPacket(item).ServiceName == null)
                return ServiceStatus.SS_UNKNOWN;
            lock (_states)
            {
                EStatus status;
                return _states.TryGetValue(item, out status) && status == EStatus.S_Started ? ServiceStatus.SS_STARTED : ServiceStatus.SS_STOPPED;
            }
        }
        public void RestartApplications() { throw Unserved(); }
        public void RestartLicensedApplications() { throw Unserved(); }
        public void LogRotate() { throw Unserved(); }
        public void AddDependant(NameComponent[] theName, NameComponent[] theDependantName) { throw Unserved(); }
        public void OnProcessStarted(string launcherId) { throw Unserved(); }
        public void OnSchedulerFinished(string hostProcessId) { throw Unserved(); }
    }

    public class DictionaryServant : Servant, Dictionary
    {
        private readonly Node _node;

        public DictionaryServant(Node node) { _node = node; }

        /// <summary>The offer types that the node's objects offer (no super types are known).</summary>
        public STradingTypeInfo[] DescribeOfferTypes()
        {
            return _node.LocalConfig.Packets().SelectMany(p => p.Offers.Concat(p.MetaOffers)).Select(o => o.Name)
                .Distinct().Select(t => new STradingTypeInfo(t, new string[0])).ToArray();
        }

        /// <summary>The installed packages, and one more with the types of the objects configured on the node that no package offers.</summary>
        public PackageInfo[] GetPackagesForHost(string sRemoteHostName, string sLangId)
        {
            if (sRemoteHostName != _node.Name)
                throw new InvalidHost();
            ServiceInfo[] types = _node.LocalConfig.Packets().Select(p => p.ServiceName.Last().id).Distinct()
                .Where(t => !InstalledPackages.Offers(t)).Select(t => new ServiceInfo(t, t, new byte[0])).ToArray();
            return types.Length == 0 ? InstalledPackages.All
                : InstalledPackages.All.Concat(new[] { new PackageInfo(_node.Name, _node.Name, types, new byte[0]) }).ToArray();
        }

        /// <summary>No object is run by an executable here, so the activation info is empty.</summary>
        public ActivationInfo GetActivationInfo(NameComponent[] theLocalName)
        {
            return Idl.Fill(new ActivationInfo());
        }

        public PackageInfo GetInfraPackage(string sLangId) { throw Unserved(); }
        public PackageInfo[] GetPackages(string sLangId) { throw Unserved(); }
        public string GetHumanReadableName(string serviceName, string sLangId) { throw Unserved(); }
    }
}
