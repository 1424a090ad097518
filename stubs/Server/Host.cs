// Stand-in for the vendor server's host agent and domain (garvito.ru.InfraServer HostAgent, Domain): one
// live node, this machine, member of at most one domain. Proclaiming a named domain on a free node makes it the
// domain's one node; a ticket that removes the node makes it free again; tickets add and remove other nodes,
// which no agent serves here, so they are members that stay stopped; the domain's tickets are the one that
// added the node. Each membership change is a host status event; a new friendly name is an ObjName event, posted
// (the clients apply it under the lock their setter holds during the call). Its trader is in Trader.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ru.InfraServer;
using SHostData = garvito.ru.InfraServer.Domain_package.SHostData;
using garvito.ru.Notification;
using omg.org.CosTrading;

namespace NgpServerStub
{
    public class HostAgentServant : Servant, HostAgent
    {
        private readonly Node _node;
        private string _friendlyName;
        private readonly TraderServant _trader;

        public HostAgentServant(Node node)
        {
            _node = node;
            _friendlyName = node.Name;
            _trader = new TraderServant(node);
        }

        public string NodeName { get { return _node.Name; } }
        public string HostName { get { return _node.Name; } }
        public int TimeZone { get { return (int)TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now).TotalMinutes; } }

        public int GetTimeZoneOffset(long unixTime)
        {
            var at = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTime);
            return (int)TimeZoneInfo.Local.GetUtcOffset(at).TotalMinutes;
        }

        public Domain GetDomain() { return _node.Domain; }

        /// <summary>A free node becomes the one node of a new domain; a member node proclaims nothing (null).</summary>
        public Domain Proclaim(string newDomainName)
        {
            lock (_node)
            {
                if (_node.Domain != null || string.IsNullOrEmpty(newDomainName))
                    return null;
                _node.SetDomain(new DomainServant(_node, newDomainName));
                return _node.Domain;
            }
        }

        public HostStatus GetSelfInfo() { return _node.Status(); }

        public bool IsActive(string sRemoteHostName)
        {
            return sRemoteHostName == "" || sRemoteHostName == _node.Name;
        }

        public PlatformInfo GetPlatformInfo()
        {
            OperatingSystem os = Environment.OSVersion;
            return new PlatformInfo(os.Platform.ToString(), os.Version.ToString(), os.VersionString,
                Environment.Is64BitOperatingSystem ? "x86_64" : "x86", Environment.MachineName, "", new NameValuePair[0]);
        }

        public void GetTransportInfo(out string serverAddr, out string clientAddr, out int serverPortBase)
        {
            serverAddr = _node.Address;
            clientAddr = _node.Address;
            serverPortBase = _node.Port;
        }

        public string GetFriendlyName() { return _friendlyName; }

        public void SetFriendlyName(string friendlyName)
        {
            _friendlyName = friendlyName;
            _node.InfraEvents.Post(Idl.Event(EEventScope.SCOPE_DOMAIN, "hosts/" + _node.Name, new ObjName(_node.Name, friendlyName)));
        }

        /// <summary>The stand-in checks no manifests, so the integrity is unknown.</summary>
        public SystemIntegrityStatus GetSystemIntegrityStatus()
        {
            return new SystemIntegrityStatus(ESystemIntegrityState.SI_UNKNOWN, new SystemIntegrityManifestStatus[0]);
        }

        public PlatformStat GetPlatformStat() { throw Unserved(); }
        public Lookup GetTraderLookup() { return _trader; }
        public void Ping(string uniqueClientSession) { throw Unserved(); }
        public HostStatus GetSelfState() { throw Unserved(); }
        public BlobIterator GetInstallPackage(InstallPackageInfo req) { throw Unserved(); }
        public GroupOperation GetOperation(string name) { throw Unserved(); }
    }

    public class DomainServant : Servant, Domain
    {
        private readonly Node _node;
        private string _friendlyName;
        public readonly string Name;

        public DomainServant(Node node, string name, string friendlyName = null)
        {
            _node = node;
            Name = name;
            _friendlyName = friendlyName ?? name;
        }

        public string GetName() { return Name; }

        /// <summary>Other nodes that tickets made members: name, time of the ticket.</summary>
        private readonly SortedDictionary<string, string> _members = new SortedDictionary<string, string>();

        public HostStatus[] EnumerateHostStatuses(bool onlyOwned, bool compact)
        {
            lock (_members)
                return new[] { _node.Status() }.Concat(_members.Select(m => Member(m.Key, Name, m.Value))).ToArray();
        }

        /// <summary>A node this stand-in does not serve: no agent answers for it, so it is stopped.</summary>
        private static HostStatus Member(string node, string domain, string timestamp)
        {
            return new HostStatus(node, node, domain, EHostState.HOST_STOPPED, EHostState.HOST_STOPPED, timestamp,
                "", "", "", "", ESystemIntegrityState.SI_UNKNOWN);
        }

        public string GetFriendlyName() { return _friendlyName; }

        public void SetFriendlyName(string name)
        {
            _friendlyName = name;
            _node.InfraEvents.Post(Idl.Event(EEventScope.SCOPE_DOMAIN, Name, new ObjName(Name, name)));
        }

        /// <summary>
        /// A removing ticket for this node leaves the domain. A ticket for another node adds it as a member or
        /// removes it (it fails for a member added again, a node that is no member, or no name); each change is a
        /// host status event.
        /// </summary>
        public void DistributeTickets(Ticket[] newTickets)
        {
            foreach (Ticket t in newTickets)
            {
                bool removing = t.Type == ETicketType.E_REMOVING || t.Type == ETicketType.E_REMOVED;
                if (!string.Equals(t.Node, _node.Name, StringComparison.OrdinalIgnoreCase))
                {
                    string timestamp = Idl.Now();
                    lock (_members)
                    {
                        if (string.IsNullOrEmpty(t.Node) || (removing ? !_members.Remove(t.Node) : _members.ContainsKey(t.Node)))
                            throw new garvito.ru.InfraServer.Domain_package.Failed();
                        if (!removing)
                            _members[t.Node] = timestamp;
                    }
                    _node.InfraEvents.Push(Idl.Event(EEventScope.SCOPE_DOMAIN, "hosts/" + t.Node, Member(t.Node, removing ? "" : Name, timestamp)));
                    continue;
                }
                if (removing)
                {
                    lock (_node)
                    {
                        if (_node.Domain == this)
                            _node.SetDomain(null);
                    }
                }
            }
        }

        /// <summary>The node's endpoints are its own; there is no other node to hint.</summary>
        public void HintNodeEndpoints(string node, string endpoints) { }

        public Transaction BeginTransaction(string serviceName, string operation, int secTimeout) { throw Unserved(); }
        public void Execute(string serviceName, string operation, string lockedAt, object dataIn, out SHostData[] dataOut) { throw Unserved(); }
        /// <summary>The domain's one ticket: the one that added this node.</summary>
        public Ticket[] GetTickets()
        {
            return new[] { new Ticket(Name, _node.Name, _node.Endpoints, ETicketType.E_ADDED, _node.Status().Timestamp, "") };
        }

        public Ticket[] GetNewTickets(Ticket[] clientTickets) { throw Unserved(); }
        public void PropagateDomainInfo() { throw Unserved(); }
        public void OnNodeActivated(string node, string endpoints) { throw Unserved(); }
        public void OnChanged(Ticket[] newTickets) { throw Unserved(); }
        public bool ContainsNode(string name) { throw Unserved(); }
        public bool IsActivated() { throw Unserved(); }
    }
}
